<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="BlnPrfAnalysis.aspx.cs" Inherits="BlnPrfAnalysis" %>
<script runat="server">
    // A part's lines are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the lines take the page's.
    protected void dtSrcBlnProfitReportItems_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcBlnProfitReport.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcBlnProfitReport" runat="server" />
    <asp:Repeater ID="rptBlnProfitReport" runat="server" DataSourceID="dtSrcBlnProfitReport" OnItemDataBound="rptBlnProfitReport_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr>
                    <th>Kodas</th><th>Pavadinimas</th><th>Prieš 3 metus</th><th>Prieš 2 metus</th><th>Praėję metai</th><th>Audituojami metai</th><th>%</th>
                    <th>Pokytis</th><th>Pokytis, %</th><th>Prognozė</th><th>Nuokrypis</th><th>Nuokrypis, %</th><th>Komentaras</th>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
            <asp:SqlDataSource ID="dtSrcBlnProfitReportItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcBlnProfitReportItems_Selecting" />
            <asp:Repeater runat="server" DataSourceID="dtSrcBlnProfitReportItems" OnItemDataBound="rptBlnProfitReportItems_ItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td><%# Eval("FllCode") %></td>
                        <td><%# Eval("Name") %></td>
                        <td runat="server"><lv:Cell runat="server" TableId="BlnProfit" ColumnId="SumBfr3" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' Text='<%# Eval("SumBfr3", "{0:#,##0.00}") %>' Value='<%# Eval("SumBfr3") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" TableId="BlnProfit" ColumnId="SumBfr2" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' Text='<%# Eval("SumBfr2", "{0:#,##0.00}") %>' Value='<%# Eval("SumBfr2") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" TableId="BlnProfit" ColumnId="SumBfr1" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' Text='<%# Eval("SumBfr1", "{0:#,##0.00}") %>' Value='<%# Eval("SumBfr1") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="SumCurrent" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumCurrent", "{0:#,##0.00}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="SumCrrPercent" RowId='<%# Eval("Id") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("SumCrrPercent", "{0:P2}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="DiffBfr1" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("DiffBfr1", "{0:#,##0.00}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="DiffBfr1Percent" RowId='<%# Eval("Id") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("DiffBfr1Percent", "{0:P2}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" TableId="BlnProfit" ColumnId="SumPrognosis" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' Text='<%# Eval("SumPrognosis", "{0:#,##0.00}") %>' Value='<%# Eval("SumPrognosis") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="DiffCurrent" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("DiffCurrent", "{0:#,##0.00}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="DiffCrrPercent" RowId='<%# Eval("Id") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("DiffCrrPercent", "{0:P2}") %>' /></td>
                        <td runat="server"><lv:Cell ID="fcPrgComment" runat="server" TableId="BlnProfit" ColumnId="PrgComment" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("PrgComment") %>' Value='<%# Eval("PrgComment") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
            <tr>
                <th colspan="2"><%# Eval("Description") %></th>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumBfr3" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumBfr3", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumBfr2" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumBfr2", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumBfr1" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumBfr1", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumCurrent" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumCurrent", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumCrrPercent" RowId='<%# Eval("Type") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("SumCrrPercent", "{0:P2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="DiffBfr1" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("DiffBfr1", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="DiffBfr1Percent" RowId='<%# Eval("Type") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("DiffBfr1Percent", "{0:P2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="SumPrognosis" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("SumPrognosis", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="DiffCurrent" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("DiffCurrent", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="DiffCrrPercent" RowId='<%# Eval("Type") %>' FormatExpression="{0:P2}" Editable="false" Text='<%# Eval("DiffCrrPercent", "{0:P2}") %>' /></td>
                <td></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
