<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="RskCalculations.aspx.cs" Inherits="RskCalculations" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="dataTable" id="risks"><tr><th>Nr.</th><th>Vertinimas</th><th>Didžiausia rizika</th><th>R faktorius</th><th>Bendra rizika</th><th>Bendras R faktorius</th><th>Neaptikimo rizika</th><th>Neaptikimo R faktorius</th></tr></table>
    <p id="message"></p>
</asp:Content>
