<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Error.aspx.cs" Inherits="Error" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TORBETO - Klaida</title><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <h1>Klaida</h1>
        <p>Vieta: <asp:Label ID="lblErrorSource" runat="server" /></p>
        <p class="errorMessage"><asp:Label ID="lblErrorMsg" runat="server" /></p>
        <asp:HyperLink ID="hplBack" runat="server" Text="Grįžti" />
    </form>
</body>
</html>
