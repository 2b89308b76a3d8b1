<%@ Control Language="C#" AutoEventWireup="true" CodeFile="ItemExpanderIndex.ascx.cs" Inherits="ItemExpanderIndex" %>
<asp:ImageButton ID="imageButton" runat="server" OnClick="imageButton_Click" />
