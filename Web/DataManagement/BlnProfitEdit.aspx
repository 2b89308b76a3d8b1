<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="BlnProfitEdit.aspx.cs" Inherits="DataManagement_BlnProfitEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcParent" runat="server" />
    <asp:SqlDataSource ID="dtSrcSgnLvlGroups" runat="server" />
    <table>
        <tr><td>Eilutė</td><td><asp:DropDownList ID="ddlParentId" runat="server" DataSourceID="dtSrcParent" DataTextField="text" DataValueField="value" /></td></tr>
        <tr><td>Kodas</td><td><asp:TextBox ID="txtCode" runat="server" /></td></tr>
        <tr><td>Nr.</td><td><asp:TextBox ID="txtNo" runat="server" /></td></tr>
        <tr><td>Pavadinimas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
        <tr><td>Tipas</td><td><asp:DropDownList ID="ddlType" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Turtas" /><asp:ListItem Value="1" Text="Nuosavybė ir įsipareigojimai" /><asp:ListItem Value="2" Text="Pelno (nuostolių) ataskaita" /></asp:DropDownList></td></tr>
        <tr><td>Kodo tipas</td><td><asp:DropDownList ID="ddlCodeType" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Dinaminis" /><asp:ListItem Value="1" Text="Statinis" /></asp:DropDownList></td></tr>
        <tr><td>Subeilučių vieta</td><td><asp:DropDownList ID="ddlSortType" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Prieš suminę" /><asp:ListItem Value="1" Text="Po suminės" /></asp:DropDownList></td></tr>
        <tr><td>Debetinė</td><td><asp:CheckBox ID="cbDebit" runat="server" /></td></tr>
        <tr><td>Suminė</td><td><asp:CheckBox ID="cbGroup" runat="server" /></td></tr>
        <tr><td>Programos suvestinės grupė</td><td><asp:CheckBox ID="cbAdtPrgSmrGroup" runat="server" /></td></tr>
        <tr><td>Reikšmingumo grupė</td><td><asp:DropDownList ID="ddlSgnLvlGroups" runat="server" DataSourceID="dtSrcSgnLvlGroups" DataTextField="text" DataValueField="value" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
