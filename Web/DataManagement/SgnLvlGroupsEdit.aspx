<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnLvlGroupsEdit.aspx.cs" Inherits="DataManagement_SgnLvlGroupsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <table>
        <tr><td>Nr.</td><td><asp:TextBox ID="tbNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="tbDescription" runat="server" /></td></tr>
        <tr><td>Minimalus lygis</td><td><asp:TextBox ID="tbMinRate" runat="server" /></td></tr>
        <tr><td>Maksimalus lygis</td><td><asp:TextBox ID="tbMaxRate" runat="server" /></td></tr>
        <tr><td>Lygio žingsnis</td><td><asp:TextBox ID="tbRtIncrement" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
