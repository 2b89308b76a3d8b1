<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="BlnProfitView.aspx.cs" Inherits="DataManagement_BlnProfitView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcBlnProfit" runat="server" />
    <p><a href="BlnProfitEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Kodas</th><th>Pavadinimas</th><th>Tipas</th><th></th></tr>
        <asp:Repeater ID="rBlnProfit" runat="server" DataSourceID="dtSrcBlnProfit">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='BlnProfitEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("FllCode") %></a></td><td><%# Eval("Name") %></td><td><%# Eval("Type") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="5" class="errorMessage"></td></tr>
    </table>
</asp:Content>
