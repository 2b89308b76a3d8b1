<%@ Control Language="C#" AutoEventWireup="true" CodeFile="Message.ascx.cs" Inherits="Message" %>
<p id="MessageP" runat="server"><span id="spnHeader" runat="server"></span> <asp:Label ID="lblMessage" runat="server" /></p>
