<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnDstEvaluationsView.aspx.cs" Inherits="DataManagement_SgnDstEvaluationsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcSgnDstEvaluations" runat="server" />
    <p><a href="SgnDstEvaluationsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Pavadinimas</th><th>Antraštė</th><th>Rizikos lygis vertinamas</th><th></th></tr>
        <asp:Repeater ID="rSgnDstEvaluations" runat="server" DataSourceID="dtSrcSgnDstEvaluations">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='SgnDstEvaluationsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("ReqNo") %></a></td><td><%# Eval("Name") %></td><td><%# Eval("HdrDescription") %></td><td><%# Convert.ToBoolean(Eval("RskLvlEstimated")) ? "Taip" : "" %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="6" class="errorMessage"></td></tr>
    </table>
</asp:Content>
