<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="MngGnrQstDocuments.aspx.cs" Inherits="DataManagement_MngGnrQstDocuments" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcQstDocuments" runat="server" />
    <p><a href="QstDocumentsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Kodas</th><th>Pavadinimas</th><th></th></tr>
        <asp:Repeater ID="rQstDocuments" runat="server" DataSourceID="dtSrcQstDocuments">
            <ItemTemplate>
                <tr>
                    <td><a href='QstDocumentsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("DocCode") %></a></td><td><%# Eval("Description") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="4" class="errorMessage"></td></tr>
    </table>
</asp:Content>
