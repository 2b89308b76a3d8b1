<%@ Page Language="C#" MasterPageFile="~/Master/AccountsMaster.master" AutoEventWireup="true" CodeFile="AnalyticalData.aspx.cs" Inherits="AnalyticalData" %>
<script runat="server">
    // A group's lines are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the lines take the page's.
    protected void dtSrcAcnAnlDataGroupsItems_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcAcnAnlDataGroups.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="updAccAnlData" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:Message ID="errMsgAnlData" runat="server" Type="Error" />
            <div id="divAccAnlData" runat="server" visible="false">
                <h3><asp:Label ID="lblfrmAccAnlDataCaption" runat="server" /></h3>
                <asp:SqlDataSource ID="dtSrcAcnAnlDataGroups" runat="server" />
                <asp:Repeater ID="rptAccAnlDataGroups" runat="server" DataSourceID="dtSrcAcnAnlDataGroups" OnItemDataBound="rptAccAnlDataGroups_ItemDataBound">
                    <ItemTemplate>
                        <table class="dataTable">
                            <tr><th colspan="17"><%# Eval("Description") %> <asp:Button ID="btnAccAnlDataInsert" runat="server" Text="Nauja eilutė" CommandArgument='<%# Eval("Id") %>' OnClick="btnAccAnlDataInsert_OnClick" /></th></tr>
                            <asp:SqlDataSource ID="dtSrcAcnAnlDataGroupsItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcAcnAnlDataGroupsItems_Selecting" />
                            <asp:Repeater runat="server" DataSourceID="dtSrcAcnAnlDataGroupsItems" OnItemDataBound="rptAcnAnlDataGroupsItems_ItemDataBound" OnItemCommand="rptAcnAnlDataGroupsItems_ItemCommand">
                                <HeaderTemplate><tr><th>Aprašymas</th><th>Pastabos</th><th>Nuo</th><th>Iki</th><th>Egzistavimas</th><th>Užregistruota</th><th>Pagal dokumentus</th><th>Skirtumas</th><th>Visi dokumentai</th><th>Dokumentų kopijos</th><th>Archyvo Nr.</th><th>Reikia korekcijos</th><th>Korekcija</th><th>Korespondentinė sąskaita</th><th>Sisteminė</th><th>Kitos pastabos</th><th></th></tr></HeaderTemplate>
                                <ItemTemplate>
                                    <tr>
                                    <td runat="server"><lv:Cell ID="fldDescription" runat="server" TableId="AccAnlData" ColumnId="Description" RowId='<%# Eval("Id") %>' FieldType="Text" MaxLength="300" Text='<%# Eval("Description") %>' Value='<%# Eval("Description") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldNotes" runat="server" TableId="AccAnlData" ColumnId="Notes" RowId='<%# Eval("Id") %>' FieldType="Text" MaxLength="500" Text='<%# Eval("Notes") %>' Value='<%# Eval("Notes") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldBgnDate" runat="server" TableId="AccAnlData" ColumnId="BgnDate" RowId='<%# Eval("Id") %>' FieldType="Date" FormatExpression="{0:d}"  Text='<%# Eval("BgnDate", "{0:d}") %>' Value='<%# Eval("BgnDate") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldEndDate" runat="server" TableId="AccAnlData" ColumnId="EndDate" RowId='<%# Eval("Id") %>' FieldType="Date" FormatExpression="{0:d}"  Text='<%# Eval("EndDate", "{0:d}") %>' Value='<%# Eval("EndDate") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldExistende" runat="server" TableId="AccAnlData" ColumnId="Existence" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="VPrsEvnConfirmationOptions" Value='<%# Eval("Existence") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldSumRegistered" runat="server" TableId="AccAnlData" ColumnId="SumRegistered" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" WriteNegative='<%# !Convert.ToBoolean(Eval("Debit")) %>' Text='<%# Eval("SumRegistered", "{0:#,##0.00}") %>' Value='<%# Eval("SumRegistered") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldSumByDocs" runat="server" TableId="AccAnlData" ColumnId="SumByDocs" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" WriteNegative='<%# !Convert.ToBoolean(Eval("Debit")) %>' Text='<%# Eval("SumByDocs", "{0:#,##0.00}") %>' Value='<%# Eval("SumByDocs") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldSumDiff" runat="server" TableId="AccAnlData" ColumnId="SumDiff" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getRowDfr" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SumDiff", "{0:#,##0.00}") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldAllDcsPresent" runat="server" TableId="AccAnlData" ColumnId="AllDcsPresent" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="yesNo" Value='<%# Eval("AllDcsPresent") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldDcsCpPresent" runat="server" TableId="AccAnlData" ColumnId="DcsCpPresent" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="yesNo" Value='<%# Eval("DcsCpPresent") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldDcsCpArchivesNo" runat="server" TableId="AccAnlData" ColumnId="DcsCpArchivesNo" RowId='<%# Eval("Id") %>' FieldType="Text" MaxLength="1000" Text='<%# Eval("DcsCpArchivesNo") %>' Value='<%# Eval("DcsCpArchivesNo") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldCrrRcrNeeded" runat="server" TableId="AccAnlData" ColumnId="CrcNeeded" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="yesNo" Value='<%# Eval("CrcNeeded") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldCrrRcrSum" runat="server" TableId="AccAnlData" ColumnId="CrcAmount" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" WriteNegative='<%# !Convert.ToBoolean(Eval("Debit")) %>' Text='<%# Eval("CrcAmount", "{0:#,##0.00}") %>' Value='<%# Eval("CrcAmount") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldCrsAccountId" runat="server" TableId="AccAnlData" ColumnId="CrcCrsAccountId" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="accounts" Value='<%# Eval("CrcCrsAccountId") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldSystematic" runat="server" TableId="AccAnlData" ColumnId="CrcSystematic" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="yesNo" Value='<%# Eval("CrcSystematic") %>' /></td>
                                    <td runat="server"><lv:Cell ID="fldOthNotes" runat="server" TableId="AccAnlData" ColumnId="OthNotes" RowId='<%# Eval("Id") %>' FieldType="Text" MaxLength="500" Text='<%# Eval("OthNotes") %>' Value='<%# Eval("OthNotes") %>' /></td>
                                    <td>
                                        <asp:ImageButton ID="imgBtnDelete" runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandName="Delete" CommandArgument='<%# Eval("Id") %>' />
                                        <asp:ImageButton ID="imgBtnCrrAccounts" runat="server" ImageUrl="~/Images/plus.png" ToolTip="Korespondentinės sąskaitos" CommandName="cross" CommandArgument='<%# Eval("Id") %>' />
                                        <asp:HyperLink ID="lnkCrrAccounts" runat="server" />
                                    </td>
                                    </tr>
                                </ItemTemplate>
                            </asp:Repeater>
                            <tr>
                                <th colspan="5">Iš viso</th>
                                <td runat="server"><lv:Cell ID="fldSumRegisteredSum" runat="server" TableId='<%# Eval("AccountId") %>' ColumnId="SumRegistered" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getFirstSums" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SumRegistered", "{0:#,##0.00}") %>' /></td>
                                <td runat="server"><lv:Cell ID="fldSumByDocsSum" runat="server" TableId='<%# Eval("AccountId") %>' ColumnId="SumByDocs" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getFirstSums" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SumByDocs", "{0:#,##0.00}") %>' /></td>
                                <td runat="server"><lv:Cell ID="fldSumDiffSum" runat="server" TableId='<%# Eval("AccountId") %>' ColumnId="SumDiff" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getFirstSums" FormatExpression="{0:#,##0.00}" Text='<%# Eval("SumDiff", "{0:#,##0.00}") %>' /></td>
                                <td colspan="4"></td>
                                <td runat="server"><lv:Cell ID="fldCrrRcrSumSum" runat="server" TableId='<%# Eval("AccountId") %>' ColumnId="CrcAmount" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getFirstSums" FormatExpression="{0:#,##0.00}" Text='<%# Eval("CrcAmount", "{0:#,##0.00}") %>' /></td>
                                <td colspan="4"></td>
                            </tr>
                        </table>
                    </ItemTemplate>
                </asp:Repeater>
                <table class="dataTable">
                    <tr><th>Užregistruota</th><th>Pagal dokumentus</th><th>Skirtumas</th><th>Korekcijos</th><th>Neaudituota suma</th><th>Neaudituota, nes</th><th>Iš viso</th><th>Komentaras</th></tr>
                    <tr>
                        <td runat="server"><lv:Cell ID="fcFooterSumRegisteredSum" runat="server" ColumnId="SumRegistered" Editable="false" CallFunction="getSecondSums" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterSumByDocsSum" runat="server" ColumnId="SumByDocs" Editable="false" CallFunction="getSecondSums" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterSumDiffSum" runat="server" ColumnId="SumDiff" Editable="false" CallFunction="getSecondSums" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterCrrRcrSumSum" runat="server" ColumnId="CrcAmount" Editable="false" CallFunction="getSecondSums" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterAccAnlDtSumNotAudited" runat="server" TableId="Accounts" ColumnId="AnlDtNtAdtSum" FieldType="Numeric" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterAccAnlDtCmmRsnNotAudited" runat="server" TableId="Accounts" ColumnId="AnlDtRsnNtAdtComment" MaxLength="500" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterTtlSum" runat="server" ColumnId="TtlSum" Editable="false" CallFunction="getTotalSum" FormatExpression="{0:#,##0.00}" /></td>
                        <td runat="server"><lv:Cell ID="fcFooterAccAnlDtGnrComment" runat="server" TableId="Accounts" ColumnId="AnlDtGnrComment" MaxLength="500" /></td>
                    </tr>
                </table>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
