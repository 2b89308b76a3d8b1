<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" Inherits="DataManagement_CstBsnInfoEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <asp:SqlDataSource ID="dtSrcDocGroupsParent" runat="server" />
    <p id="tdError" runat="server" class="errorMessage"></p>
    <table>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParentId" runat="server" DataSourceID="dtSrcDocGroupsParent" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Grupė (turi eilučių)</td><td><asp:CheckBox ID="cbGroup" runat="server" AutoPostBack="true" OnCheckedChanged="cbGroup_CheckedChanged" /></td></tr>
        <tr><td>Memorandume</td><td><asp:CheckBox ID="cbMemorandum" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
