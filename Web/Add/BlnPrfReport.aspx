<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="BlnPrfReport.aspx.cs" Inherits="BlnPrfReport" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="dataTable" id="report"><tr><th>Kodas</th><th>Pavadinimas</th><th>Įmonės duomenys</th><th>Prieš audito korekcijas</th><th>Po audito korekcijų</th><th>Skirtumas</th></tr></table>
    <p id="message"></p>
</asp:Content>
