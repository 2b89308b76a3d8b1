<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="SgnDstEvaluations.aspx.cs" Inherits="SgnDstEvaluations" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="dataTable" id="evaluations"><tr><th>Nr.</th><th>Vertinimas</th><th>Aprašas</th><th>Kontrolės rizika</th><th>Būdingoji rizika</th><th>Išvada</th><th>Bendra rizika</th></tr></table>
    <p id="message"></p>
</asp:Content>
