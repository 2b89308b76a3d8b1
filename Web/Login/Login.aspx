<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TORBETO - Prisijungimas</title>
    <meta charset="utf-8" />
</head>
<body>
    <form id="form1" runat="server">
        <h1>TORBETO</h1>
        <uc:Message ID="errorMessage" runat="server" Type="Error" />
        <table>
            <tr><td>Byla</td><td><asp:TextBox ID="txtDBName" runat="server" /></td></tr>
            <tr><td>Vartotojo vardas</td><td><asp:TextBox ID="txtUserId" runat="server" /></td></tr>
            <tr><td>Slaptažodis</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        </table>
        <asp:Button ID="txtLogin" runat="server" Text="Prisijungti" OnClick="txtLogin_Click" />
        <p>
            <span id="lbRcmBrowser" runat="server" visible="false">Rekomenduojama naršyklė: </span>
            <asp:HyperLink ID="hpRcmBrowser" runat="server" Visible="false" NavigateUrl="https://www.google.com/chrome/" Text="Google Chrome" />
        </p>
    </form>
</body>
</html>
