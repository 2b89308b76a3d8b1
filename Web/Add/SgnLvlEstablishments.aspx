<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="SgnLvlEstablishments.aspx.cs" Inherits="SgnLvlEstablishments" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><input type="button" id="prefill" value="Užpildyti pradines sumas" /></p>
    <table class="dataTable" id="groups"><tr><th>Nr.</th><th>Grupė</th><th>Pradinė suma</th><th>Likutis po korekcijų</th><th>Reikšmingumo lygis</th><th>Naujas lygis</th><th>Reikšmingumo suma</th><th>Galutinis lygis</th></tr></table>
    <p id="message"></p>
</asp:Content>
