/*
 * Refreshes the cells of an account-by-account turnover and corrections grid, and its totals
 * footer, after one account's data changes. The grid calls CalcCellValue with a function name to
 * get RefreshAllItems or RefreshAllFooter, then invokes that delegate once per cell. The first
 * RefreshAllItems call of a pass (IsFirstCall) loads the changed account's row and the footer
 * totals into fields. Later item calls and the footer calls read those fields, so that first call
 * must come before the others. SQLMain and SqlFooterSum apply the same account and profit dropdown
 * filters; SQLMain is static and also takes ids directly, so it needs none of that state.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain;
using System.Data;
using LantaVio;

/// <summary>
/// Each refresh delegate returns the new text when a cell's value changed, also writing it into
/// attributes.Text, and returns null when the cell stays as it is.
/// </summary>
public class CrrListAndCollationsCells : IFieldRefresh
{
    /// <summary>
    /// Single-row footer totals loaded on the first item call and read by RefreshAllFooter.
    /// </summary>
    DataTable tblFooterItems;
    /// <summary>
    /// The one list row whose Id equals refreshRowId, kept across calls within a pass.
    /// </summary>
    DataRow refreshRow;
    /// <summary>
    /// Account id taken from FilterValues[1]; only the cells of this row are refreshed.
    /// </summary>
    int refreshRowId;
    /// <summary>
    /// Maps the CallFunction names the grid sends to the refresh delegates below.
    /// </summary>
    Dictionary<string, CalcCellValue> listValueFunctions;

	public CrrListAndCollationsCells()
	{
        // The keys must match attributes.CallFunction exactly, or the lookup in CalcCellValue
        // throws KeyNotFoundException.
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
            {"RefreshAllItems", RefreshAllItems},
            {"RefreshAllFooter", RefreshAllFooter}
        };

    }

    /// <summary>
    /// Refreshes the cells of the changed account's row. FilterValues must be an object array
    /// holding the filter dictionary at index 0 and the row id at index 1.
    /// </summary>
    public string RefreshAllItems(CellAttributes attributes)
    {
        // Queries run once per pass, on the first cell; every other cell reuses the cached row and
        // footer.
        if (attributes.IsFirstCall)
        {
            // The unboxing cast needs a boxed int; any other boxed type throws
            // InvalidCastException.
            refreshRowId = (int) ((object[])attributes.FilterValues)[1];

            // Passing refreshRowId as accountId adds "T2.Id = id" to the filters, so the result
            // holds at most this account's row.
            var tblListItems = DbServer.Main.GetDataTable(CrrListAndCollationsCells.SQLMain((Dictionary<string, IFilterControl>)((object[])attributes.FilterValues)[0], refreshRowId));

            // Footer totals are reloaded here too, so RefreshAllFooter sees sums that include the
            // change.
            tblFooterItems = DbServer.Main.GetDataTable(SqlFooterSum((Dictionary<string, IFilterControl>)((object[])attributes.FilterValues)[0]));

            // The loop variable shadows the field, which is why the assignment below uses
            // this.refreshRow.
            foreach (DataRow refreshRow in tblListItems.Rows)
            {
                // Comparing string forms avoids depending on the CLR type the Id column is read
                // as.
                if (refreshRow["Id"].ToString() == refreshRowId.ToString())
                {
                    this.refreshRow = refreshRow;
                    break;
                }
            }
        }

        // Cells with ColumnId Debit or Credit are never rewritten by this refresh.
        if (attributes.ColumnId == "Debit" || attributes.ColumnId == "Credit")
        {
            return null;
        }

        // Cells of every other row are left unchanged.
        if (refreshRowId == attributes.RowId)
        {
            // ColumnId must be a column alias of SQLMain's result, such as ClnCorrectionD rather
            // than ClnCorrectionsD.
            var refreshValue = string.Format(attributes.FormatExpression, refreshRow[attributes.ColumnId]);

            // Returning null when the formatted text is unchanged tells the grid not to redraw the
            // cell.
            if (attributes.Text != refreshValue)
            {
                attributes.Text = refreshValue;
                return refreshValue;
            }
        }

        return null;
    }

    /// <summary>
    /// Refreshes footer cells from the totals cached by RefreshAllItems; before any first item call
    /// tblFooterItems is null and nothing changes.
    /// </summary>
    public string RefreshAllFooter(CellAttributes attributes)
    {
        // SqlFooterSum aggregates without group by, so a successful load yields exactly one row,
        // even when no account matches.
        if (tblFooterItems != null && tblFooterItems.Rows.Count == 1)
        {
            // ColumnId must name a footer alias such as EndBalanceD or Credit5.
            var newValue = string.Format(attributes.FormatExpression, tblFooterItems.Rows[0][attributes.ColumnId]);

            if (attributes.Text != newValue)
            {
                attributes.Text = newValue;

                return newValue;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the list query: one row per account with year turnovers, balances before and after
    /// corrections, and per-month ids, debits and credits. The inner joins to QId, vwAllDocuments
    /// and vwAccountsTree keep only accounts that have monthly rows, a document reached through
    /// AdtFields and a tree entry. Rows come ordered by FllCode.
    /// </summary>
    public static string SQLMain(Dictionary<string, IFilterControl> filter, int? accountId = null, int? accounts = null, int? blnProfits = null)
    {
        var whereFilter = "";

        // With a null filter only the accounts, blnProfits and accountId arguments restrict the
        // rows.
        if (filter != null)
        {
            // Both dropdown keys must be present in the dictionary, or the indexer throws.
            var ddlAccounts = (FDropDownList)filter["ddlAccounts"];
            var ddlBlnProfits = (FDropDownList)filter["ddlBlnProfits"];

            // A chosen dropdown value replaces whatever was passed in the accounts argument.
            if (!ddlAccounts.IsEmpty)
            {
                accounts = ddlAccounts.Value.ToInt();
            }

            if (!ddlBlnProfits.IsEmpty)
            {
                blnProfits = ddlBlnProfits.Value.ToInt();
            }
        }

        // In the outer select T2 is the Accounts table, so these conditions filter on account
        // columns; the {0} placeholder sits only in that outer query.
        if (accounts != null)
        {
            // SubAccounts receives the chosen account, so its sub-accounts are matched too.
            whereFilter += " and T2.Id in (select Id from SubAccounts({0}))".Args(accounts.Value.ToSql());
        }

        if (blnProfits != null)
        {
            whereFilter += " and T2.BlnProfitId in (select Id from SubBlnProfit({0}))".Args(blnProfits.Value.ToSql());
        }

        // Combined with the other conditions by "and", so an account outside the dropdown filters
        // returns no row.
        if (accountId != null)
        {
            whereFilter += " and T2.Id = {0}".Args(accountId.Value.ToSql());
        }

        if (!string.IsNullOrEmpty(whereFilter))
        {
            // Substring(5) drops the leading " and ", which is five characters. Example: accounts
            // 7 alone gives " where T2.Id in (select Id from SubAccounts(7))".
            whereFilter = " where " + whereFilter.Substring(5);
        }

        // Balances are chained: RmnLstDay = IntBalance + SumDebit + SumCredit. RmnAftClnCrrAdtTime
        // adds the client corrections. RmnAftCrrAdtTime adds corrections booked on the account
        // and, negated, those where it is the cross account. DfrAftCorrections subtracts
        // EndBalance. Example: 100 + 50 + (-30) = 120; corrections 10 and -5 give 125; 2 and -1
        // give 126; EndBalance 120 leaves 6. Months 1 to 12 are pivoted into IdN, DebitN and
        // CreditN columns, taking the minimum per month, zero for missing amounts, and credits
        // with the sign flipped.
        return @"
                with QYearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				QThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				QOtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				QTurnovers
				(
					Id, Debit, YrDebitSum, YrCreditSum, YrSumDfr, IntBalance, EndBalance, ClnCorrectionsD, ClnCorrectionsC, ClnCorrectionsDfr,
					AnlDtNtAdtSum, TrnComment, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, DfrAftCorrections
				) as
				(
					select T1.Id, T1.Debit, T2.SumDebit, T2.SumCredit, T2.SumDebit + T2.SumCredit, isnull(T1.IntBalance, 0), isnull(T1.EndBalance, 0),
						isnull(T1.ClnCorrectionD, 0), isnull(T1.ClnCorrectionC, 0), isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.AnlDtNtAdtSum, 0), T1.TrnComment, 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit,	-- Likutis audituojamų metų paskutinei dienai 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
						isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
						isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
					from Accounts T1 
						left join QYearTurnover T2 on T1.Id = T2.AccountId
						left join QThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join QOtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				QId (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select *
					from (select AccountId, MonthId, Id from AccMonthTrnDC) X 
						pivot (min(Id) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				QDebit (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
						isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
					from (select AccountId, MonthId, Debit from AccMonthTrnDC) X 
						pivot (min(Debit) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				QCredit (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, -isnull([1], 0), -isnull([2], 0), -isnull([3], 0), -isnull([4], 0), -isnull([5], 0), -isnull([6], 0), -isnull([7], 0),
						-isnull([8], 0), -isnull([9], 0), -isnull([10], 0), -isnull([11], 0), -isnull([12], 0)
					from (select AccountId, MonthId, Credit from AccMonthTrnDC) X 
						pivot (min(Credit) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				)
				select T1.Id, T2.No, T2.Name, T1.Debit, T1.IntBalance, T1.YrDebitSum, T1.YrCreditSum, T1.YrSumDfr, T1.RmnLstDay, T1.ClnCorrectionsD ClnCorrectionD,
					-T1.ClnCorrectionsC ClnCorrectionC, T1.ClnCorrectionsDfr, T1.AnlDtNtAdtSum, T1.RmnAftClnCrrAdtTime, T1.AccAnlDtSumCrrRcrSum,
					T1.OthFldCorrectionsAmount, T1.RmnAftCrrAdtTime, T1.EndBalance, T1.DfrAftCorrections, T1.TrnComment, T4.WebFrmFlName, QId.AccountId, 
					QId.[1] Id1, QId.[2] Id2, QId.[3] Id3, QId.[4] Id4, QId.[5] Id5, QId.[6] Id6, QId.[7] Id7, QId.[8] Id8, QId.[9] Id9, QId.[10] Id10,
					QId.[11] Id11, QId.[12] Id12, QDebit.[1] Debit1, QDebit.[2] Debit2, QDebit.[3] Debit3, QDebit.[4] Debit4, QDebit.[5] Debit5, QDebit.[6] Debit6,
					QDebit.[7] Debit7, QDebit.[8] Debit8, QDebit.[9] Debit9, QDebit.[10] Debit10, QDebit.[11] Debit11, QDebit.[12] Debit12, QCredit.[1] Credit1,
					QCredit.[2] Credit2, QCredit.[3] Credit3, QCredit.[4] Credit4, QCredit.[5] Credit5, QCredit.[6] Credit6, QCredit.[7] Credit7,
					QCredit.[8] Credit8, QCredit.[9] Credit9, QCredit.[10] Credit10, QCredit.[11] Credit11, QCredit.[12] Credit12
				from QTurnovers T1
					join Accounts T2 on T2.Id = T1.Id
					left join AdtFields T3 on T3.Id = T2.AdtFieldId
					join vwAllDocuments T4 on T4.Id = T3.AcnTrnDocumentId
					join QId on QId.AccountId = T1.Id
					join QDebit on QDebit.AccountId = QId.AccountId
					join QCredit on QCredit.AccountId = QId.AccountId
					join vwAccountsTree T5 on T5.Id = T1.Id
				{0}
				order by T5.FllCode
            ".Args(whereFilter);
    }

    /// <summary>
    /// Builds the footer totals query over every account passing the dropdown filters. Unlike
    /// SQLMain it has no null check, so filterControls must not be null.
    /// </summary>
    public static string SqlFooterSum(Dictionary<string, IFilterControl> filterControls)
    {
        var whereFilter = "";

        // Both keys must exist in the dictionary, as in SQLMain.
        var ddlAccounts = (FDropDownList)filterControls["ddlAccounts"];
        var ddlBlnProfits = (FDropDownList)filterControls["ddlBlnProfits"];

        // The conditions and the " where " rewrite mirror SQLMain, so the footer sums the same
        // account and profit selection.
        if (!ddlAccounts.IsEmpty)
        {
            whereFilter += " and T2.Id in (select Id from SubAccounts({0}))".Args(ddlAccounts.Value.ToInt().ToSql());
        }

        if (!ddlBlnProfits.IsEmpty)
        {
            whereFilter += " and T2.BlnProfitId in (select Id from SubBlnProfit({0}))".Args(ddlBlnProfits.Value.ToInt().ToSql());
        }

        if (!string.IsNullOrEmpty(whereFilter))
        {
            // Removes the five-character " and " prefix before adding " where ".
            whereFilter = " where " + whereFilter.Substring(5);
        }

        // Reuses SQLMain's per-account computation, then totals it into one row. Signed balances
        // are split into a positive D sum and a negative C sum. Example: EndBalance values 50, -20
        // and 30 give EndBalanceD 80 and EndBalanceC -20. Turnovers, client corrections and the
        // twelve monthly debits and credits are summed directly; ClnCorrectionsC is negated as in
        // the list.
        return @"
             with YearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				ThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				OtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				Turnovers
				(
					Id, Debit, YrDebitSum, YrCreditSum, YrSumDfr, IntBalance, EndBalance, ClnCorrectionsD, ClnCorrectionsC, ClnCorrectionsDfr,
					AnlDtNtAdtSum, TrnComment, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, DfrAftCorrections
				) as
				(
					select T1.Id, T1.Debit, T2.SumDebit, T2.SumCredit, T2.SumDebit + T2.SumCredit, isnull(T1.IntBalance, 0), isnull(T1.EndBalance, 0),
						isnull(T1.ClnCorrectionD, 0), isnull(T1.ClnCorrectionC, 0), isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.AnlDtNtAdtSum, 0), T1.TrnComment, 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit,	-- Likutis audituojamų metų paskutinei dienai 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
						isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
						isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				QId (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select *
					from (select AccountId, MonthId, Id from AccMonthTrnDC) X 
						pivot (min(Id) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				QDebit (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
						isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
					from (select AccountId, MonthId, Debit from AccMonthTrnDC) X 
						pivot (min(Debit) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				QCredit (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, -isnull([1], 0), -isnull([2], 0), -isnull([3], 0), -isnull([4], 0), -isnull([5], 0), -isnull([6], 0), -isnull([7], 0),
						-isnull([8], 0), -isnull([9], 0), -isnull([10], 0), -isnull([11], 0), -isnull([12], 0)
					from (select AccountId, MonthId, Credit from AccMonthTrnDC) X 
						pivot (min(Credit) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				)
				select  sum(case when T1.IntBalance > 0 then T1.IntBalance else 0 end) IntBalanceD,
					sum(case when T1.IntBalance < 0 then T1.IntBalance else 0 end) IntBalanceC,
					sum(T1.YrDebitSum) YrDebitSum, sum(T1.YrCreditSum) YrCreditSum,
					sum(case when T1.YrSumDfr > 0 then T1.YrSumDfr else 0 end) YrSumDfrD,
					sum(case when T1.YrSumDfr < 0 then T1.YrSumDfr else 0 end) YrSumDfrC,
					sum(case when T1.RmnLstDay > 0 then T1.RmnLstDay else 0 end) RmnLstDayD,
					sum(case when T1.RmnLstDay < 0 then T1.RmnLstDay else 0 end) RmnLstDayC,
					sum(T1.ClnCorrectionsD) ClnCorrectionsD, -sum(T1.ClnCorrectionsC) ClnCorrectionsC,
					sum(case when T1.ClnCorrectionsDfr > 0 then T1.ClnCorrectionsDfr else 0 end) ClnCorrectionsDfrD,
					sum(case when T1.ClnCorrectionsDfr < 0 then T1.ClnCorrectionsDfr else 0 end) ClnCorrectionsDfrC,
					sum(case when T1.AnlDtNtAdtSum > 0 then T1.AnlDtNtAdtSum else 0 end) AnlDtNtAdtSumD,
					sum(case when T1.AnlDtNtAdtSum < 0 then T1.AnlDtNtAdtSum else 0 end) AnlDtNtAdtSumC,
					sum(case when T1.RmnAftClnCrrAdtTime > 0 then T1.RmnAftClnCrrAdtTime else 0 end) RmnAftClnCrrAdtTimeD,
					sum(case when T1.RmnAftClnCrrAdtTime < 0 then T1.RmnAftClnCrrAdtTime else 0 end) RmnAftClnCrrAdtTimeC,
					sum(case when T1.AccAnlDtSumCrrRcrSum > 0 then T1.AccAnlDtSumCrrRcrSum else 0 end) AccAnlDtSumCrrRcrSumD,
					sum(case when T1.AccAnlDtSumCrrRcrSum < 0 then T1.AccAnlDtSumCrrRcrSum else 0 end) AccAnlDtSumCrrRcrSumC,
					sum(case when T1.OthFldCorrectionsAmount > 0 then T1.OthFldCorrectionsAmount else 0 end) OthFldCorrectionsAmountD,
					sum(case when T1.OthFldCorrectionsAmount < 0 then T1.OthFldCorrectionsAmount else 0 end) OthFldCorrectionsAmountC,
					sum(case when T1.RmnAftCrrAdtTime > 0 then T1.RmnAftCrrAdtTime else 0 end) RmnAftCrrAdtTimeD,
					sum(case when T1.RmnAftCrrAdtTime < 0 then T1.RmnAftCrrAdtTime else 0 end) RmnAftCrrAdtTimeC,
					sum(case when T1.EndBalance > 0 then T1.EndBalance else 0 end) EndBalanceD,
					sum(case when T1.EndBalance < 0 then T1.EndBalance else 0 end) EndBalanceC,
					sum(case when T1.DfrAftCorrections > 0 then T1.DfrAftCorrections else 0 end) DfrAftCorrectionsD,
					sum(case when T1.DfrAftCorrections < 0 then T1.DfrAftCorrections else 0 end) DfrAftCorrectionsC,
					sum(QDebit.[1]) Debit1, sum(QDebit.[2]) Debit2, sum(QDebit.[3]) Debit3, sum(QDebit.[4]) Debit4, sum(QDebit.[5]) Debit5, sum(QDebit.[6]) Debit6,
					sum(QDebit.[7]) Debit7, sum(QDebit.[8]) Debit8, sum(QDebit.[9]) Debit9, sum(QDebit.[10]) Debit10, sum(QDebit.[11]) Debit11, sum(QDebit.[12]) Debit12, sum(QCredit.[1]) Credit1,
					sum(QCredit.[2]) Credit2, sum(QCredit.[3]) Credit3, sum(QCredit.[4]) Credit4, sum(QCredit.[5]) Credit5, sum(QCredit.[6]) Credit6, sum(QCredit.[7]) Credit7,
					sum(QCredit.[8]) Credit8, sum(QCredit.[9]) Credit9, sum(QCredit.[10]) Credit10, sum(QCredit.[11]) Credit11, sum(QCredit.[12]) Credit12
				from Turnovers T1
					join Accounts T2 on T2.Id = T1.Id
					--left join AdtFields T3 on T2.AdtFieldId = T3.Id
					--join vwAllDocuments T4 on T3.AcnTrnDocumentId = T4.Id
					join QId on QId.AccountId = T1.Id
					join QDebit on QDebit.AccountId = QId.AccountId
					join QCredit on QCredit.AccountId = QId.AccountId
				{0}
            ".Args(whereFilter);
    }

    /// <summary>
    /// Returns the refresh delegate named by attributes.CallFunction; an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }
}
