<%@ Control Language="C#" AutoEventWireup="true" CodeFile="HeaderExpanderIndex.ascx.cs" Inherits="HeaderExpanderIndex" %>
<asp:ImageButton ID="ibPlus" runat="server" ImageUrl="~/Images/plus.png" ToolTip="Išskleisti viską" OnClick="ibPlus_Click" />
<asp:ImageButton ID="ibMinus" runat="server" ImageUrl="~/Images/minus.png" ToolTip="Suskleisti viską" OnClick="ibMinus_Click" />
