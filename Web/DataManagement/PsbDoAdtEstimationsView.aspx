<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="PsbDoAdtEstimationsView.aspx.cs" Inherits="DataManagement_PsbDoAdtEstimationsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcPsbDoAdtEstimations" runat="server" />
    <p><a href="PsbDoAdtEstimationsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Pavadinimas</th><th>Memorandume</th><th></th></tr>
        <asp:Repeater ID="rPsbDoAdtEstimations" runat="server" DataSourceID="dtSrcPsbDoAdtEstimations">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='PsbDoAdtEstimationsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("ReqNo") %></a></td><td><%# Eval("Description") %></td><td><%# Convert.ToBoolean(Eval("Memorandum") is DBNull ? false : Eval("Memorandum")) ? "Taip" : "" %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="5" class="errorMessage"></td></tr>
    </table>
</asp:Content>
