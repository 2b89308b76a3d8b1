<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AdtFieldsControlQuestionsEdit.aspx.cs" Inherits="DataManagement_AdtFieldsControlQuestionsEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lblTitle" runat="server" Text="Naujas įrašas" /></h3>
    <uc:Message ID="myErrMsg" runat="server" Type="Error" />
    <table>
        <tr><td>Aprašas</td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Įrašyti" OnClick="SubmitClicked" />
    <asp:Button ID="btnCancel" runat="server" Text="Atšaukti" OnClick="CancelClicked" />
</asp:Content>
