<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="CstBsnInfo.aspx.cs" Inherits="CstBsnInfo" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="dataTable" id="questions"><tr><th>Nr.</th><th>Klausimas</th><th>Metodinė nuoroda</th><th>Atsakymas</th><th>Komentaras</th></tr></table>
    <p id="message"></p>
</asp:Content>
