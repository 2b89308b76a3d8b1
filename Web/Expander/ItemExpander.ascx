<%@ Control Language="C#" AutoEventWireup="true" CodeFile="ItemExpander.ascx.cs" Inherits="ItemExpander" %>
<asp:ImageButton ID="imageButton" runat="server" OnClick="imageButton_Click" />
