<%@ Page Language="C#" MasterPageFile="~/Master/AccountsMaster.master" AutoEventWireup="true" CodeFile="Turnovers.aspx.cs" Inherits="Turnovers" %>
<script runat="server">
    // An account's months are bound with its form, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the months take the page's.
    protected void dtSetTurnoversByMonth_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcAcnTurnovers.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAcnTurnovers" runat="server" />
    <div id="divFrmAcnTurnovers" runat="server" visible="false">
        <asp:FormView ID="frmAccTurnovers" runat="server" DataSourceID="dtSrcAcnTurnovers" OnDataBound="frmAccTurnovers_DataBound">
            <ItemTemplate>
                <table class="dataTable">
                    <tr><th colspan="3"><%# Eval("Name") %></th></tr>
                    <tr><th></th><th>Debetas</th><th>Kreditas</th></tr>
                    <tr><td>Likutis metų pradžioje</td><td runat="server"><lv:Cell ID="fldRemainderDByDocs" runat="server" TableId="Accounts" ColumnId="IntBalance" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="false" CallFunction="getRemainderIntBalance" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("IntBalance")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("IntBalance")) %>' /></td><td runat="server"><lv:Cell ID="fldRemainderCByDocs" runat="server" TableId="Accounts" ColumnId="IntBalance" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="true" CallFunction="getRemainderIntBalance" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("IntBalance")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("IntBalance")) %>' /></td></tr>
                </table>
                <asp:SqlDataSource ID="dtSetTurnoversByMonth" runat="server" ConnectionString="Data Source=." OnSelecting="dtSetTurnoversByMonth_Selecting" />
                <asp:Repeater ID="rptAccTurnovers" runat="server" DataSourceID="dtSetTurnoversByMonth" OnItemDataBound="rptAccTurnovers_ItemDataBound">
                    <HeaderTemplate><table class="dataTable"></HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("MonthName") %></td>
                            <td runat="server"><lv:Cell ID="fldDebit" runat="server" TableId="AccMonthTrnDC" ColumnId="Debit" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Text='<%# Eval("Debit", "{0:#,##0.00}") %>' Value='<%# Eval("Debit") %>' /></td>
                            <td runat="server"><lv:Cell ID="fldCredit" runat="server" TableId="AccMonthTrnDC" ColumnId="Credit" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="true" FormatExpression="{0:#,##0.00}" Text='<%# Eval("Credit", "{0:#,##0.00}") %>' Value='<%# Eval("Credit") %>' /></td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate></table></FooterTemplate>
                </asp:Repeater>
                <table class="dataTable">
                    <tr><td>Apyvartos</td><td runat="server"><lv:Cell ID="fldTtlDebit" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getDebitSum" FormatExpression='<%# "{0:#,##0.00}" %>' Text='<%# string.Format("{0:#,##0.00}", Eval("YrDebitSum")) %>' /></td><td runat="server"><lv:Cell ID="fldTtlCredit" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getCreditSum" FormatExpression='<%# "{0:#,##0.00;#,##0.00}" %>' Text='<%# string.Format("{0:#,##0.00;#,##0.00}", Eval("YrCreditSum")) %>' /></td></tr>
                    <tr><td>Likutis paskutinei metų dienai</td><td runat="server"><lv:Cell ID="fldRemainderDF" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getRemainderLstDay" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("RmnLstDay")) %>' /></td><td runat="server"><lv:Cell ID="fldRemainderCF" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getRemainderLstDay" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("RmnLstDay")) %>' /></td></tr>
                    <tr><td>Kliento korekcijos audito metu</td><td runat="server"><lv:Cell ID="fldClnCorrectionD" runat="server" TableId="Accounts" ColumnId="ClnCorrectionD" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="false" CallFunction="getRmnAftClientCorrection" FormatExpression='<%# "{0:#,##0.00}" %>' Text='<%# string.Format("{0:#,##0.00}", Eval("ClnCorrectionsD")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("ClnCorrectionsD")) %>' /></td><td runat="server"><lv:Cell ID="fldClnCorrectionC" runat="server" TableId="Accounts" ColumnId="ClnCorrectionC" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="true" CallFunction="getRmnAftClientCorrection" FormatExpression='<%# "{0:#,##0.00}" %>' Text='<%# string.Format("{0:#,##0.00}", Eval("ClnCorrectionsC")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("ClnCorrectionsC")) %>' /></td></tr>
                    <tr><td>Likutis po kliento korekcijų</td><td runat="server"><lv:Cell ID="fldRmnAftCorrectionsD" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getRmnAftClientCorrection" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("RmnAftClnCrrAdtTime")) %>' /></td><td runat="server"><lv:Cell ID="fldRmnAftCorrectionsC" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getRmnAftClientCorrection" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("RmnAftClnCrrAdtTime")) %>' /></td></tr>
                    <tr><td>Likutis po audito korekcijų</td><td runat="server"><lv:Cell ID="fcRmnAftCrrAdtTimeD" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="AftClnCrcLstDayRemaining" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("RmnAftCrrAdtTime")) %>' /></td><td runat="server"><lv:Cell ID="fcRmnAftCrrAdtTimeC" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="AftClnCrcLstDayRemaining" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("RmnAftCrrAdtTime")) %>' /></td></tr>
                    <tr><td>Likutis pagal kliento duomenis</td><td runat="server"><lv:Cell ID="fcEndBalanceD" runat="server" TableId="Accounts" ColumnId="EndBalance" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="false" CallFunction="getEndBalanceD" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("EndBalance")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("EndBalance")) %>' /></td><td runat="server"><lv:Cell ID="fcEndBalanceC" runat="server" TableId="Accounts" ColumnId="EndBalance" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="true" CallFunction="getEndBalanceD" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("EndBalance")) %>' Value='<%# string.Format("{0:0.00;0.00}", Eval("EndBalance")) %>' /></td></tr>
                    <tr><td>Skirtumas</td><td runat="server"><lv:Cell ID="fcDfrAftCorrectionsD" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getDiff" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("DfrAftCorrections")) %>' /></td><td runat="server"><lv:Cell ID="fcDfrAftCorrectionsC" runat="server" RowId='<%# Eval("Id") %>' Editable="false" CallFunction="getDiff" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("DfrAftCorrections")) %>' /></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
    </div>
    <asp:SqlDataSource ID="dtSrcSumAccounts" runat="server" />
    <div id="divSumAccounts" runat="server" visible="false">
        <asp:Repeater runat="server" DataSourceID="dtSrcSumAccounts">
            <ItemTemplate>
                <table class="dataTable">
                    <tr><td>Likutis metų pradžioje</td><td><%# Eval("IntBalance", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Likutis paskutinei metų dienai</td><td><%# Eval("RmnLstDay", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Likutis po kliento korekcijų</td><td><%# Eval("RmnAftClnCrrAdtTime", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Likutis po audito korekcijų</td><td><%# Eval("RmnAftCrrAdtTime", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Kliento korekcijų skirtumas</td><td><%# Eval("Dfr1", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Audito korekcijų skirtumas</td><td><%# Eval("Dfr2", "{0:#,##0.00}") %></td></tr>
                    <tr><td>Komentaras</td><td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="AnlDtGnrComment" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("AnlDtGnrComment") %>' Value='<%# Eval("AnlDtGnrComment") %>' /></td></tr>
                </table>
            </ItemTemplate>
        </asp:Repeater>
    </div>
</asp:Content>
