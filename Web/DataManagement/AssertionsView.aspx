<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AssertionsView.aspx.cs" Inherits="DataManagement_AssertionsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAssertions" runat="server" />
    <p><a href="AssertionsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Aprašas</th><th>Metodinė nuoroda</th><th></th></tr>
        <asp:Repeater ID="rAssertions" runat="server" DataSourceID="dtSrcAssertions">
            <ItemTemplate>
                <tr>
                    <td><a href='AssertionsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("Description") %></a></td><td><%# Eval("MtdReference") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="3" class="errorMessage"></td></tr>
    </table>
</asp:Content>
