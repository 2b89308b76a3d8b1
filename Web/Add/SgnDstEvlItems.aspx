<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="SgnDstEvlItems.aspx.cs" Inherits="SgnDstEvlItems" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="dataTable" id="questions"><tr><th>Nr.</th><th>Klausimas</th><th>Komentaras</th><th>Išvada</th></tr></table>
    <p id="message"></p>
</asp:Content>
