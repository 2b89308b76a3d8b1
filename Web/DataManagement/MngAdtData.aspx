<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="MngAdtData.aspx.cs" Inherits="DataManagement_MngAdtData" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Audito duomenys: pasirinkite duomenis meniu.</p>
</asp:Content>
