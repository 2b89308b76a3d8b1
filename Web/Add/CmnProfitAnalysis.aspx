<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_CmnProfitAnalysis.aspx.cs" Inherits="Add_CmnProfitAnalysis" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcCmnProfitAnalysis" runat="server" />
    <asp:Repeater ID="rptCmnProfitAnalysis" runat="server" DataSourceID="dtSrcCmnProfitAnalysis" OnItemDataBound="rptCmnProfitAnalysis_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Mėnuo</th><th>Pardavimo pajamos</th><th>Pardavimo savikaina</th><th>Bendrasis pelnas</th><th>Bendrasis pelnas, %</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("MonthName") %></td>
                <td><%# Eval("Income", "{0:#,##0.00}") %></td>
                <td><%# Eval("Cost", "{0:#,##0.00}") %></td>
                <td><%# Eval("CmnIncome", "{0:#,##0.00}") %></td>
                <td><%# Eval("CmnIncPercents", "{0:P2}") %></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
                <tr>
                    <th>Iš viso</th>
                    <td><asp:Label ID="lblDebit" runat="server" /></td>
                    <td><asp:Label ID="lblCredit" runat="server" /></td>
                    <td><asp:Label ID="lblCmnIncome" runat="server" /></td>
                    <td><asp:Label ID="lblCmnIncPercents" runat="server" /></td>
                </tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
