<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SetBlnProfit.aspx.cs" Inherits="DataManagement_SetBlnProfit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcSettings" runat="server" />
    <asp:Repeater runat="server" DataSourceID="dtSrcSettings">
        <ItemTemplate>
            <table class="dataTable">
                    <tr><td>Pardavimo pajamos</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="SlsIncBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("SlsIncBlnProfit") %>' Value='<%# Eval("SlsIncBlnProfitId") %>' /></td></tr>
                    <tr><td>Pardavimo savikaina</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="SlsCstBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("SlsCstBlnProfit") %>' Value='<%# Eval("SlsCstBlnProfitId") %>' /></td></tr>
                    <tr><td>Pardavimo sąnaudos</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="SlsExpBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("SlsExpBlnProfit") %>' Value='<%# Eval("SlsExpBlnProfitId") %>' /></td></tr>
                    <tr><td>Bendrosios ir administracinės sąnaudos</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="AdmExpBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("AdmExpBlnProfit") %>' Value='<%# Eval("AdmExpBlnProfitId") %>' /></td></tr>
                    <tr><td>Kitos veiklos rezultatai</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="OthActBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("OthActBlnProfit") %>' Value='<%# Eval("OthActBlnProfitId") %>' /></td></tr>
                    <tr><td>Finansinė ir investicinė veikla</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="FnsInvActBlnProfitId" RowId="1" FieldType="Select" DataName="BlnProfit" Text='<%# Eval("FnsInvActBlnProfit") %>' Value='<%# Eval("FnsInvActBlnProfitId") %>' /></td></tr>
                    <tr><td>Socialinio draudimo sąskaita</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="SclScrPblAccountId" RowId="1" FieldType="Select" DataName="Accounts" Value='<%# Eval("SclScrPblAccountId") %>' /></td></tr>
            </table>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
