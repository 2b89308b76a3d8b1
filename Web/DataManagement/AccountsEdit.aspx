<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AccountsEdit.aspx.cs" Inherits="AccountsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcParent" runat="server" />
    <asp:SqlDataSource ID="dtSrcAcnAnlDtTypes" runat="server" />
    <asp:SqlDataSource ID="dtSrcSgnDstEvaluations" runat="server" />
    <asp:SqlDataSource ID="dtSrcAdtFields" runat="server" />
    <asp:SqlDataSource ID="dtSrcBlnProfit" runat="server" />
    <table>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParent" runat="server" DataSourceID="dtSrcParent" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Kodas</td><td><asp:TextBox ID="txtCode" runat="server" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Suminė</td><td><asp:CheckBox ID="cbGroup" runat="server" AutoPostBack="true" OnCheckedChanged="cbGroup_CheckedChanged" /></td></tr>
        <tr><td>Debetinė</td><td><asp:CheckBox ID="cbUpdDebit" runat="server" /> <asp:CheckBox ID="cbDebit" runat="server" /></td></tr>
        <tr><td>Korespondentinė</td><td><asp:CheckBox ID="cbUpdCrossable" runat="server" /> <asp:CheckBox ID="cbCrossable" runat="server" /></td></tr>
        <tr><td>Analitinių duomenų tipas</td><td><asp:CheckBox ID="cbUpdAnAnlDtType" runat="server" /> <asp:DropDownList ID="ddlAcnAnlDtType" runat="server" DataSourceID="dtSrcAcnAnlDtTypes" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Rizikos vertinimas</td><td><asp:CheckBox ID="cbUpdSgnDstEvaluations" runat="server" /> <asp:DropDownList ID="ddlSgnDstEvaluations" runat="server" DataSourceID="dtSrcSgnDstEvaluations" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Audito sritis</td><td><asp:CheckBox ID="cbUpdAdtFields" runat="server" /> <asp:DropDownList ID="ddlAdtFields" runat="server" DataSourceID="dtSrcAdtFields" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Balanso ar pelno eilutė</td><td><asp:CheckBox ID="cbUpdBlnProfit" runat="server" /> <asp:DropDownList ID="ddlBlnProfit" runat="server" DataSourceID="dtSrcBlnProfit" DataTextField="Text" DataValueField="Value" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
