<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_ChangePwd.aspx.cs" Inherits="Add_ChangePwd" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Message ID="errMsg" runat="server" Type="Error" />
    <table>
        <tr><td>Senas slaptažodis</td><td><asp:TextBox ID="txtOldPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Naujas slaptažodis</td><td><asp:TextBox ID="txtNewPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Naujo slaptažodžio pakartojimas</td><td><asp:TextBox ID="txtCnfNewPassword" runat="server" TextMode="Password" /></td></tr>
    </table>
    <asp:Button ID="btnSubmint" runat="server" Text="Keisti" OnClick="btnSubmint_Click" />
</asp:Content>
