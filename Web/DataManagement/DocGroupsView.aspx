<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="DocGroupsView.aspx.cs" Inherits="DataManagement_DocGroupsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcDocGroups" runat="server" />
    <p><a href="DocGroupsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Pavadinimas</th><th></th></tr>
        <asp:Repeater ID="rDocGroups" runat="server" DataSourceID="dtSrcDocGroups">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='DocGroupsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("ReqNo") %></a></td><td><%# Eval("Description") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="4" class="errorMessage"></td></tr>
    </table>
</asp:Content>
