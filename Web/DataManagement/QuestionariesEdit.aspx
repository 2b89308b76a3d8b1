<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="QuestionariesEdit.aspx.cs" Inherits="DataManagement_QuestionariesEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcQuestionariesFilter" runat="server" />
    <asp:SqlDataSource ID="dtSrcQuestionaries" runat="server" />
    <table>
        <tr><td>Klausimynas</td><td><asp:DropDownList ID="ddlQuestionariesDocuments" runat="server" DataSourceID="dtSrcQuestionariesFilter" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParentId" runat="server" DataSourceID="dtSrcQuestionaries" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Klausimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Grupė (turi klausimų)</td><td><asp:CheckBox ID="cbGroup" runat="server" AutoPostBack="true" OnCheckedChanged="cbGroup_CheckedChanged" /></td></tr>
        <tr><td>Metodinė nuoroda</td><td><asp:TextBox ID="txtMtdReference" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
