<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AdtFieldsControlQuestionsView.aspx.cs" Inherits="DataManagement_AdtFieldsControlQuestionsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtFieldsControlQuestions" runat="server" />
    <p><a href="AdtFieldsControlQuestionsEdit.aspx">Naujas įrašas</a></p>
    <table class="dataTable">
        <tr><th>Aprašas</th><th></th></tr>
        <asp:Repeater ID="rAdtFieldsControlQuestions" runat="server" DataSourceID="dtSrcAdtFieldsControlQuestions">
            <ItemTemplate>
                <tr>
                    <td><a href='AdtFieldsControlQuestionsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("Description") %></a></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="2" class="errorMessage"></td></tr>
    </table>
</asp:Content>
