<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AdtFieldsView.aspx.cs" Inherits="DataManagement_AdtFieldsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtFields" runat="server" />
    <p><a href="MngAdtFieldsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Nr.</th><th>Pavadinimas</th><th>Kilmininku</th><th>Dokumentų grupė</th><th>Programa</th><th>Apyvartos</th><th></th></tr>
        <asp:Repeater ID="rAdtFields" runat="server" DataSourceID="dtSrcAdtFields">
            <ItemTemplate>
                <tr>
                    <td><a href='MngAdtFieldsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("No") %></a></td><td><%# Eval("Description") %></td><td><%# Eval("GntDescription") %></td><td><%# Eval("DocGroupDescription") %></td><td><%# Eval("AdtPrgDocument") %></td><td><%# Eval("AcnTrnDocument") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="8" class="errorMessage"></td></tr>
    </table>
</asp:Content>
