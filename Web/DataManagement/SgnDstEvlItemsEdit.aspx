<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnDstEvlItemsEdit.aspx.cs" Inherits="DataManagement_SgnDstEvlItemsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcSgnDstEvlItemsFilter" runat="server" />
    <asp:SqlDataSource ID="dtSrcSgnDstEvlItems" runat="server" />
    <table>
        <tr><td>Vertinimas</td><td><asp:DropDownList ID="ddlSgnDstEvaluation" runat="server" DataSourceID="dtSrcSgnDstEvlItemsFilter" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParentId" runat="server" DataSourceID="dtSrcSgnDstEvlItems" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Klausimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Grupė (turi eilučių)</td><td><asp:CheckBox ID="cbGroup" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
