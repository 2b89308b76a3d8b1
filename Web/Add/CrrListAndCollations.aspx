<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="CrrListAndCollations.aspx.cs" Inherits="CrrListAndCollations" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAccounts" runat="server" />
    <asp:SqlDataSource ID="dtSrcBlnProfits" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Sąskaita <lv:FDropDownList ID="ddlAccounts" runat="server" EmptyValue="-1" DataSourceID="dtSrcAccounts" DataTextField="text" DataValueField="value" />
            Balanso ar pelno eilutė <lv:FDropDownList ID="ddlBlnProfits" runat="server" EmptyValue="-1" DataSourceID="dtSrcBlnProfits" DataTextField="text" DataValueField="value" />
        </FieldsTemplate>
    </uc:Filter>
    <p><asp:HyperLink ID="hlImportFromCsv" runat="server" Text="Importuoti iš CSV" /> <asp:HyperLink ID="hlExportFromCsv" runat="server" Text="Eksportuoti į CSV" /></p>
    <asp:SqlDataSource ID="dtSrcAccTurnovers" runat="server" />
    <asp:SqlDataSource ID="dtSrcAccTurnoversSum" runat="server" />
    <asp:UpdatePanel ID="rptUpdatePanel" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <table class="dataTable">
                <tr>
                    <th rowspan="2">Sąskaita</th><th rowspan="2">Pavadinimas</th><th colspan="2">Likutis metų pradžioje</th><th colspan="2">Metų apyvartos</th>
                    <th colspan="2">Likutis metų pabaigoje</th><th colspan="2">Kliento korekcijos</th><th colspan="2">Likutis po korekcijų</th>
                    <th rowspan="2">Likutis pagal klientą</th><th colspan="2">Skirtumas</th><th rowspan="2">Komentaras</th>
                </tr>
                <tr><th>D</th><th>K</th><th>D</th><th>K</th><th>D</th><th>K</th><th>D</th><th>K</th><th>D</th><th>K</th><th>D</th><th>K</th></tr>
                <asp:Repeater ID="rptAccTurnovers" runat="server" DataSourceID="dtSrcAccTurnovers" OnItemDataBound="rptAccTurnovers_ItemDataBound">
                    <ItemTemplate>
                        <tr>
                            <td><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("No") %>' /></td>
                            <td><%# CutEnd(Eval("Name"), 40) %></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="IntBalance" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("IntBalance")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="IntBalance" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("IntBalance")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="YrDebitSum" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("YrDebitSum", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="YrCreditSum" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("YrCreditSum", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnLstDay" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("RmnLstDay")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnLstDay" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("RmnLstDay")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="ClnCorrectionD" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Text='<%# Eval("ClnCorrectionD", "{0:#,##0.00}") %>' Value='<%# Eval("ClnCorrectionD") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="ClnCorrectionC" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative="true" FormatExpression="{0:#,##0.00}" Text='<%# Eval("ClnCorrectionC", "{0:#,##0.00}") %>' Value='<%# Eval("ClnCorrectionC") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTime" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# DebitFormat(Eval("Debit")) %>' Text='<%# string.Format(DebitFormat(Eval("Debit")), Eval("RmnAftCrrAdtTime")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTime" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression='<%# CreditFormat(Eval("Debit")) %>' Text='<%# string.Format(CreditFormat(Eval("Debit")), Eval("RmnAftCrrAdtTime")) %>' /></td>
                            <td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="EndBalance" RowId='<%# Eval("Id") %>' FieldType="Numeric" WriteNegative='<%# !Convert.ToBoolean(Eval("Debit")) %>' FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("EndBalance", "{0:#,##0.00;#,##0.00}") %>' Value='<%# Eval("EndBalance", "{0:0.00;0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="DfrAftCorrections" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression="{0:#,##0.00; ; }" Text='<%# Eval("DfrAftCorrections", "{0:#,##0.00; ; }") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="DfrAftCorrections" RowId='<%# Eval("Id") %>' Editable="false" FormatExpression="{0: ;#,##0.00; }" Text='<%# Eval("DfrAftCorrections", "{0: ;#,##0.00; }") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="TrnComment" RowId='<%# Eval("Id") %>' Text='<%# Eval("TrnComment") %>' Value='<%# Eval("TrnComment") %>' /></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
                <asp:Repeater ID="rptAccTurnoversSum" runat="server" DataSourceID="dtSrcAccTurnoversSum" OnItemDataBound="rptAccTurnoversSum_ItemDataBound">
                    <ItemTemplate>
                        <tr>
                            <th colspan="2">Iš viso</th>
                            <td runat="server"><lv:Cell runat="server" ColumnId="IntBalanceD" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("IntBalanceD", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="IntBalanceC" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("IntBalanceC", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="YrDebitSum" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("YrDebitSum", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="YrCreditSum" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("YrCreditSum", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnLstDayD" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("RmnLstDayD", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnLstDayC" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("RmnLstDayC", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="ClnCorrectionsD" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("ClnCorrectionsD", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="ClnCorrectionsC" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("ClnCorrectionsC", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTimeD" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("RmnAftCrrAdtTimeD", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTimeC" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("RmnAftCrrAdtTimeC", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="DfrAftCorrectionsD" Editable="false" FormatExpression="{0:#,##0.00}" Text='<%# Eval("DfrAftCorrectionsD", "{0:#,##0.00}") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" ColumnId="DfrAftCorrectionsC" Editable="false" FormatExpression="{0:#,##0.00;#,##0.00}" Text='<%# Eval("DfrAftCorrectionsC", "{0:#,##0.00;#,##0.00}") %>' /></td>
                            <td></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
