<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_SclScrTurnovers.aspx.cs" Inherits="Add_SclScrTurnovers" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Repeater ID="rptMain" runat="server" OnItemDataBound="rptMain_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr>
                    <th>Mėnuo</th><th>Kreditas</th><th>Kreditas pagal SODRĄ</th><th>Skirtumas</th><th>Debetas</th><th>Debetas pagal SODRĄ</th><th>Skirtumas</th>
                    <th>Likutis</th><th>Likutis pagal SODRĄ</th><th>Skirtumas</th><th>Mėnesio skirtumas</th>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("MonthName") %></td>
                <td><%# Eval("Credit", "{0:#,##0.00}") %></td>
                <td runat="server"><lv:Cell ID="fcCredit" runat="server" TableId="SclScrTurnovers" ColumnId="Credit" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable='<%# !(Eval("Id") is DBNull) %>' FieldType="Numeric" WriteNegative="true" CallFunction="WriteData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SclScrCredit", "{0:#,##0.00}") %>' Value='<%# Eval("SclScrCredit") %>' /></td>
                <td runat="server"><lv:Cell ID="fcCreditDfr" runat="server" ColumnId="Dfr" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable="false" CallFunction="ReadData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("Dfr", "{0:#,##0.00}") %>' /></td>
                <td><%# Eval("Debit", "{0:#,##0.00}") %></td>
                <td runat="server"><lv:Cell ID="fcDebit" runat="server" TableId="SclScrTurnovers" ColumnId="Debit" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable='<%# !(Eval("Id") is DBNull) %>' FieldType="Numeric" WriteNegative="false" CallFunction="WriteData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SclScrDebit", "{0:#,##0.00}") %>' Value='<%# Eval("SclScrDebit") %>' /></td>
                <td runat="server"><lv:Cell ID="fcDebitDfr" runat="server" ColumnId="Dfr2" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable="false" CallFunction="ReadData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("Dfr2", "{0:#,##0.00}") %>' /></td>
                <td><%# Eval("IntBalance", "{0:#,##0.00}") %></td>
                <td runat="server"><lv:Cell ID="fcSclScrIntBalance" runat="server" TableId='<%# Eval("Id") is DBNull ? "Settings" : "" %>' ColumnId="SclScrIntBalance" RowId='<%# Eval("Id") is DBNull ? 1 : Eval("Id") %>' Editable='<%# Eval("Id") is DBNull %>' FieldType="Numeric" CallFunction='<%# Eval("Id") is DBNull ? "WriteData" : "ReadData" %>' FormatExpression="{0:#,##0.00}" Text='<%# Eval("SclScrIntBalance", "{0:#,##0.00}") %>' Value='<%# Eval("SclScrIntBalance") %>' /></td>
                <td runat="server"><lv:Cell ID="fcDfrGrowing" runat="server" ColumnId="DfrGrowing" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable="false" CallFunction="ReadData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("DfrGrowing", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell ID="fcMthDfr" runat="server" ColumnId="MthDfr" RowId='<%# Eval("Id") is DBNull ? 0 : Eval("Id") %>' Editable="false" CallFunction="ReadData" FormatExpression="{0:#,##0.00}" Text='<%# Eval("MthDfr", "{0:#,##0.00}") %>' /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
                <tr>
                    <th colspan="8">Likutis metų pabaigai pagal SODRĄ</th>
                    <td runat="server"><lv:Cell ID="fcSclScrEndBalance" runat="server" TableId="Settings" ColumnId="SclScrEndBalance" RowId="1" FieldType="Numeric" CallFunction="WriteData" FormatExpression="{0:#,##0.00}" /></td>
                    <td runat="server"><lv:Cell ID="fcDfr" runat="server" Editable="false" CallFunction="ReadSum" FormatExpression="{0:#,##0.00}" /></td>
                    <td></td>
                </tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
