<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="MngAdtProceduresEdit.aspx.cs" Inherits="DataManagement_MngAdtProceduresEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcProcedures" runat="server" />
    <asp:SqlDataSource ID="dtSrcDocuments" runat="server" />
    <asp:SqlDataSource ID="dtSrcAdtFields" runat="server" />
    <asp:SqlDataSource ID="dtSrcAssertions" runat="server" />
    <asp:SqlDataSource ID="dtSrcUsers" runat="server" />
    <table>
        <tr><td>Grupė</td><td><asp:DropDownList ID="ddlParent" runat="server" DataSourceID="dtSrcProcedures" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Procedūra</td><td><asp:TextBox ID="txtAdtProcedure" runat="server" /></td></tr>
        <tr><td>Grupė (turi procedūrų)</td><td><asp:CheckBox ID="cbGroup" runat="server" AutoPostBack="true" OnCheckedChanged="cbGroup_CheckedChanged" /></td></tr>
        <tr><td>Audito sritis</td><td><asp:CheckBox ID="cbAdtFieldGroup" runat="server" Visible="false" /> <asp:DropDownList ID="ddlAdtField" runat="server" DataSourceID="dtSrcAdtFields" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Būsena</td><td><asp:CheckBox ID="cbAdtPrcStatus" runat="server" Visible="false" /> <asp:DropDownList ID="ddlAdtPrcStatus" runat="server" /></td></tr>
        <tr><td>Metodinė nuoroda</td><td><asp:CheckBox ID="cbMtdReferenceGroup" runat="server" Visible="false" /> <asp:TextBox ID="txtMtdReference" runat="server" /></td></tr>
        <tr><td>Dokumentas</td><td><asp:CheckBox ID="cbDocumentGroup" runat="server" Visible="false" /> <asp:DropDownList ID="ddlDocuments" runat="server" DataSourceID="dtSrcDocuments" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Teiginys</td><td><asp:CheckBox ID="cbAssertionGroup" runat="server" Visible="false" /> <asp:DropDownList ID="ddlAssertions" runat="server" DataSourceID="dtSrcAssertions" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Atlieka</td><td><asp:CheckBox ID="cbExcUserGroup" runat="server" Visible="false" /> <asp:DropDownList ID="ddlExcUsers" runat="server" DataSourceID="dtSrcUsers" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Tikrina</td><td><asp:CheckBox ID="cbVrfUserGroup" runat="server" Visible="false" /> <asp:DropDownList ID="ddlVrfUsers" runat="server" DataSourceID="dtSrcUsers" DataTextField="Text" DataValueField="Value" /></td></tr>
        <tr><td>Planuota val.</td><td><asp:CheckBox ID="cbTrgDuration" runat="server" Visible="false" /> <asp:Label ID="lblTotalDuration" runat="server" Text="Iš viso" Visible="false" /> <asp:TextBox ID="txtTotalDuration" runat="server" Visible="false" /> <asp:Label ID="lbProcCount" runat="server" Text="Procedūrų" Visible="false" /> <asp:TextBox ID="lbValuePrcCount" runat="server" Visible="false" /> <asp:Label ID="lbPrcDuration" runat="server" Text="Procedūrai" Visible="false" /> <asp:TextBox ID="txtTrgDuration" runat="server" /></td></tr>
        <tr><td>Planuota data</td><td><asp:CheckBox ID="cbTrgDate" runat="server" Visible="false" /> <asp:TextBox ID="txtTrgDate" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
