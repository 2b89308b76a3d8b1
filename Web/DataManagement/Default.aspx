<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="DataManagement_Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Bylos ruošimas naudojimui: pasirinkite duomenis meniu.</p>
</asp:Content>
