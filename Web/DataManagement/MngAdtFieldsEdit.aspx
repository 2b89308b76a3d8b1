<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="MngAdtFieldsEdit.aspx.cs" Inherits="DataManagement_MngAdtFieldsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcDocGroups" runat="server" />
    <table>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Kilmininku</td><td><asp:TextBox ID="txtGntDescription" runat="server" /></td></tr>
        <tr><td>Dokumentų grupė</td><td><asp:DropDownList ID="ddlDocGroupId" runat="server" DataSourceID="dtSrcDocGroups" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Programos suvestinė</td><td><asp:CheckBox ID="cbHasSmr" runat="server" /></td></tr>
        <tr><td>Apyvartos</td><td><asp:CheckBox ID="cbHasTrn" runat="server" /></td></tr>
        <tr><td>Analitiniai duomenys</td><td><asp:CheckBox ID="cbHasAnlDt" runat="server" /></td></tr>
        <tr><td>Atrankos skaičiavimas</td><td><asp:CheckBox ID="cbHasSlcClc" runat="server" /></td></tr>
        <tr><td>Rezultatų suvestinė</td><td><asp:CheckBox ID="cbRslSummary" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
