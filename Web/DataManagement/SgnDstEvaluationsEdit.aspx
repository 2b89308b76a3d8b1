<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnDstEvaluationsEdit.aspx.cs" Inherits="DataManagement_SgnDstEvaluationsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcParent" runat="server" />
    <table>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParentId" runat="server" DataSourceID="dtSrcParent" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Antraštė</td><td><asp:TextBox ID="txtHdrDescription" runat="server" /></td></tr>
        <tr><td>Aprašas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Grupė (turi eilučių)</td><td><asp:CheckBox ID="cbGroup" runat="server" /></td></tr>
        <tr><td>Rizikos lygis vertinamas</td><td><asp:CheckBox ID="cbRskLvlEstimated" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
