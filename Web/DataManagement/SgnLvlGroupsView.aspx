<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnLvlGroupsView.aspx.cs" Inherits="DataManagement_SgnLvlGroupsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcSgnLvlGroups" runat="server" />
    <p><a href="SgnLvlGroupsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Nr.</th><th>Pavadinimas</th><th>Minimalus lygis</th><th>Maksimalus lygis</th><th>Lygio žingsnis</th><th></th></tr>
        <asp:Repeater ID="rSgnLvlGroups" runat="server" DataSourceID="dtSrcSgnLvlGroups">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("No") %></td>
                    <td><a href='SgnLvlGroupsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("Description") %></a></td>
                    <td><%# Eval("MinRate", "{0:P2}") %></td>
                    <td><%# Eval("MaxRate", "{0:P2}") %></td>
                    <td><%# Eval("RtIncrement", "{0:P2}") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="6" class="errorMessage"></td></tr>
    </table>
</asp:Content>
