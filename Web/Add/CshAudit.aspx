<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_CshAudit.aspx.cs" Inherits="Add_CshAudit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcFirstTable" runat="server" />
    <asp:Repeater ID="rptFirstTable" runat="server" DataSourceID="dtSrcFirstTable" OnItemDataBound="rptFirstTable_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Nr.</th><th>Aprašymas</th><th>Data</th><th>Pajamos</th><th>Išlaidos</th><th>Pastabos</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("No") %></td>
                <td runat="server"><lv:Cell runat="server" TableId="CshAudit" ColumnId="Description" RowId='<%# Eval("Id") %>' MaxLength="300" Text='<%# Eval("Description") %>' Value='<%# Eval("Description") %>' /></td>
                <td runat="server"><lv:Cell runat="server" TableId="CshAudit" ColumnId="Date" RowId='<%# Eval("Id") %>' FieldType="Date" Text='<%# Eval("Date", "{0:d}") %>' Value='<%# Eval("Date", "{0:d}") %>' /></td>
                <td runat="server"><lv:Cell ID="fcIncAmount" runat="server" TableId="CshAudit" ColumnId="IncAmount" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Text='<%# Eval("IncAmount") %>' Value='<%# Eval("IncAmount") %>' /></td>
                <td runat="server"><lv:Cell runat="server" TableId="CshAudit" ColumnId="ExpAmount" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Text='<%# Eval("ExpAmount") %>' Value='<%# Eval("ExpAmount") %>' /></td>
                <td runat="server"><lv:Cell runat="server" TableId="CshAudit" ColumnId="Notes" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("Notes") %>' Value='<%# Eval("Notes") %>' /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
                <tr><th colspan="3">Kasos pajamos</th><td runat="server"><lv:Cell ID="fcCshAuditSum" runat="server" ColumnId="CshAuditSum" CallFunction="ReadTotal" FormatExpression="{0:#,##0.00}" Editable="false" /></td><td colspan="2"></td></tr>
                <tr><th colspan="3">Kupiūrų suma</th><td runat="server"><lv:Cell ID="fcCshNotesSum" runat="server" ColumnId="CshNotesSum" CallFunction="ReadTotal" FormatExpression="{0:#,##0.00}" Editable="false" /></td><td colspan="2"></td></tr>
                <tr><th colspan="3">Skirtumas</th><td runat="server"><lv:Cell ID="fcDfr" runat="server" ColumnId="Dfr" CallFunction="ReadTotal" FormatExpression="{0:#,##0.00}" Editable="false" /></td><td colspan="2"></td></tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
    <asp:SqlDataSource ID="dtSrcSecondTable" runat="server" />
    <asp:Repeater ID="rptSecondTable" runat="server" DataSourceID="dtSrcSecondTable" OnItemDataBound="rptSecondTable_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Kupiūra</th><th>Kiekis</th><th>Suma</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("Amount", "{0:#,##0.00}") %></td>
                <td runat="server"><lv:Cell ID="fcQuantity" runat="server" TableId="CshNotes" ColumnId="Quantity" RowId='<%# Eval("Id") %>' FieldType="Numeric" Text='<%# Eval("Quantity") %>' Value='<%# Eval("Quantity") %>' /></td>
                <td runat="server"><lv:Cell ID="fcCshSum" runat="server" TableId="CshNotes" ColumnId="CshSum" RowId='<%# Eval("Id") %>' CallFunction="ReadNoteSum" FormatExpression="{0:#,##0.00}" Editable="false" Text='<%# Eval("CshSum") %>' /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
                <tr><th colspan="2">Iš viso</th><td runat="server"><lv:Cell ID="fcSum" runat="server" ColumnId="CshNotesSum" CallFunction="ReadTotal" FormatExpression="{0:#,##0.00}" Editable="false" /></td></tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
