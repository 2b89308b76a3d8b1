<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="Themes.aspx.cs" Inherits="DataManagement_Themes" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Message ID="themeError" runat="server" Type="Error" />
    <table>
        <tr><th></th><th>Spalva (R, G, B)</th><th></th></tr>
        <tr><td>Fonas</td><td><asp:TextBox ID="bgR" runat="server" Columns="3" /> <asp:TextBox ID="bgG" runat="server" Columns="3" /> <asp:TextBox ID="bgB" runat="server" Columns="3" /></td><td><span id="bgPreview" class="themePreview"></span></td></tr>
        <tr><td>Lentelės antraštė</td><td><asp:TextBox ID="dtR" runat="server" Columns="3" /> <asp:TextBox ID="dtG" runat="server" Columns="3" /> <asp:TextBox ID="dtB" runat="server" Columns="3" /></td><td><span id="dtPreview" class="themePreview"></span></td></tr>
        <tr><td>Lentelės turinys</td><td><asp:TextBox ID="dtbR" runat="server" Columns="3" /> <asp:TextBox ID="dtbG" runat="server" Columns="3" /> <asp:TextBox ID="dtbB" runat="server" Columns="3" /></td><td><span id="dtbPreview" class="themePreview"></span></td></tr>
        <tr><td>Redaguojamas laukas</td><td><asp:TextBox ID="fcR" runat="server" Columns="3" /> <asp:TextBox ID="fcG" runat="server" Columns="3" /> <asp:TextBox ID="fcB" runat="server" Columns="3" /></td><td><span id="fcPreview" class="themePreview"></span></td></tr>
        <tr><td>Redaguojama eilutė</td><td><asp:TextBox ID="crR" runat="server" Columns="3" /> <asp:TextBox ID="crG" runat="server" Columns="3" /> <asp:TextBox ID="crB" runat="server" Columns="3" /></td><td><span id="crPreview" class="themePreview"></span></td></tr>
        <tr><td>Redaguojamos eilutės laukas</td><td><asp:TextBox ID="crfcR" runat="server" Columns="3" /> <asp:TextBox ID="crfcG" runat="server" Columns="3" /> <asp:TextBox ID="crfcB" runat="server" Columns="3" /></td><td><span id="crfcPreview" class="themePreview"></span></td></tr>
        <tr><td>Šrifto dydis</td><td><asp:TextBox ID="glbFontSize" runat="server" Columns="5" /></td><td><span id="glbPreview">Aa</span></td></tr>
        <tr><td>Antraštės šrifto dydis</td><td><asp:TextBox ID="hdrFontSize" runat="server" Columns="5" /></td><td><span id="hdrPreview">Aa</span></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="btnSubmit_Click" />
</asp:Content>
