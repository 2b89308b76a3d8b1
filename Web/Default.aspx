<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TORBETO</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
