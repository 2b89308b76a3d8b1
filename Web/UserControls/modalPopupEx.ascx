<%@ Control Language="C#" AutoEventWireup="true" CodeFile="modalPopupEx.ascx.cs" Inherits="UserControls_modalPopupEx" %>
<div class="modalPopup" style="display: none">
    <p id="pMtdReference" runat="server"><asp:Label ID="body" runat="server" /></p>
</div>
