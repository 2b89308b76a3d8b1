<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="ExternalDocumentsView.aspx.cs" Inherits="DataManagement_ExternalDocumentsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcExternalDocuments" runat="server" />
    <p><a href="ExternalDocumentsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Kodas</th><th>Aprašas</th><th></th></tr>
        <asp:Repeater ID="rExternalDocuments" runat="server" DataSourceID="dtSrcExternalDocuments">
            <ItemTemplate>
                <tr>
                    <td><a href='ExternalDocumentsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("DocCode") %></a></td><td><%# Eval("Description") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="3" class="errorMessage"></td></tr>
    </table>
</asp:Content>
