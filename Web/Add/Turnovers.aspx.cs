/*
 * Shows turnovers and balance reconciliation for the account given by the accountId query string.
 * Page_Load stores the id in ViewState and reads the account's Accumulative flag. Accumulative
 * accounts get a summary block fed by SQLSumAccounts; all others get a form fed by
 * SQLAcnTurnovers. When that form binds, its handler chains the form's cells through RelatedFields
 * client ids and points the nested monthly data source at SQLAcnTurnoversMonths, and the repeater
 * handler links each month's cells to the yearly totals. The IExpandablePage members forward to
 * the master page.
 */
using System;
using System.Web.UI.WebControls;
using Expander;
using System.Data.SqlClient;
using LantaVio;
using System.Data;

public partial class Turnovers : AddPage, IExpandablePage
{
    /// <summary>
    /// If accountId is missing or not numeric, int.Parse throws and the empty catch skips every
    /// step in the try. The divs then keep their markup visibility, no SQL is assigned, and only
    /// the CellsData step runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            SelectedAccountId = int.Parse(Request.QueryString["accountId"]);
            // Only one of the two divs is made visible, and each is paired with its own data
            // source.
            if (SelectedAccountIdGroup)
            {
                divSumAccounts.Visible = true;
                divFrmAcnTurnovers.Visible = false;
                dtSrcSumAccounts.SetSql(SQLSumAccounts(SelectedAccountId));
            }
            else
            {
                divSumAccounts.Visible = false;
                divFrmAcnTurnovers.Visible = true;
                dtSrcAcnTurnovers.SetSql(SQLAcnTurnovers(SelectedAccountId));
            }

        }
        catch { }
        // CellsData is assigned only on the first request, not on postbacks.
        if (!IsPostBack) CellsData = new TurnoversCells();
    }

    /// <summary>
    /// RelatedFields is built by appending other cells' client ids joined with '#'. Any missing
    /// cell or data item throws into the empty catch, and the appends made before that point stay
    /// in place.
    /// </summary>
    protected void frmAccTurnovers_DataBound(object sender, EventArgs e)
    {
        Cell fldTtlDebit = (sender as FormView).FindControl("fldTtlDebit") as Cell;
        Cell fldTtlCredit = (sender as FormView).FindControl("fldTtlCredit") as Cell;
        Cell fldRemainderDByDocs = (sender as FormView).FindControl("fldRemainderDByDocs") as Cell;
        Cell fldRemainderCByDocs = (sender as FormView).FindControl("fldRemainderCByDocs") as Cell;
        Cell fldRemainderDF = (sender as FormView).FindControl("fldRemainderDF") as Cell;
        Cell fldRemainderCF = (sender as FormView).FindControl("fldRemainderCF") as Cell;
        Cell fldRmnAftCorrectionsD = (sender as FormView).FindControl("fldRmnAftCorrectionsD") as Cell;
        Cell fldRmnAftCorrectionsC = (sender as FormView).FindControl("fldRmnAftCorrectionsC") as Cell;
        Cell fldClnCorrectionD = (sender as FormView).FindControl("fldClnCorrectionD") as Cell;
        Cell fldClnCorrectionC = (sender as FormView).FindControl("fldClnCorrectionC") as Cell;
        Cell fcRmnAftCrrAdtTimeD = (sender as FormView).FindControl("fcRmnAftCrrAdtTimeD") as Cell;
        Cell fcRmnAftCrrAdtTimeC = (sender as FormView).FindControl("fcRmnAftCrrAdtTimeC") as Cell;
        Cell fcEndBalanceD = (sender as FormView).FindControl("fcEndBalanceD") as Cell;
        Cell fcEndBalanceC = (sender as FormView).FindControl("fcEndBalanceC") as Cell;
        Cell fcDfrAftCorrectionsD = (sender as FormView).FindControl("fcDfrAftCorrectionsD") as Cell;
        Cell fcDfrAftCorrectionsC = (sender as FormView).FindControl("fcDfrAftCorrectionsC") as Cell;

        try
        {
            // Ids are appended in pieces, so each later id brings its own leading '#'. Starting
            // from an empty list, fldRemainderDByDocs ends as C-id#DF-id#CF-id, and fldTtlDebit
            // ends as DF-id#CF-id.
            fldRemainderDByDocs.RelatedFields += fldRemainderCByDocs.FldClientID + "#" + fldRemainderDF.FldClientID;
            fldRemainderCByDocs.RelatedFields += fldRemainderDByDocs.FldClientID + "#" + fldRemainderDF.FldClientID;
            fldTtlDebit.RelatedFields += fldRemainderDF.FldClientID;
            fldTtlCredit.RelatedFields += fldRemainderDF.FldClientID;
            fldRemainderDByDocs.RelatedFields += "#" + fldRemainderCF.FldClientID;
            fldRemainderCByDocs.RelatedFields += "#" + fldRemainderCF.FldClientID;
            fldTtlDebit.RelatedFields += "#" + fldRemainderCF.FldClientID;
            fldTtlCredit.RelatedFields += "#" + fldRemainderCF.FldClientID;
            // Each client-correction cell lists both after-corrections cells. The DF cell lists
            // only the debit one, and the CF cell lists only the credit one.
            fldRemainderDF.RelatedFields += fldRmnAftCorrectionsD.FldClientID;
            fldClnCorrectionD.RelatedFields += fldRmnAftCorrectionsD.FldClientID;
            fldClnCorrectionC.RelatedFields += fldRmnAftCorrectionsD.FldClientID;
            fldRemainderCF.RelatedFields += fldRmnAftCorrectionsC.FldClientID;
            fldClnCorrectionD.RelatedFields += "#" + fldRmnAftCorrectionsC.FldClientID;
            fldClnCorrectionC.RelatedFields += "#" + fldRmnAftCorrectionsC.FldClientID;
            fldRmnAftCorrectionsC.RelatedFields += fcRmnAftCrrAdtTimeC.FldClientID + "#" + fcRmnAftCrrAdtTimeD.FldClientID +
                "#" + fcDfrAftCorrectionsC.FldClientID + "#" + fcDfrAftCorrectionsD.FldClientID;
            // This copies the credit cell's whole list, so it must run after the four ids are
            // appended to that list; if it ran earlier, the debit cell would miss them.
            fldRmnAftCorrectionsD.RelatedFields += fldRmnAftCorrectionsC.RelatedFields;
            // This reads fcEndBalanceC's list before the next line extends it, so fcEndBalanceD
            // gets only what the C cell held before, plus the C cell's own id.
            fcEndBalanceD.RelatedFields += fcEndBalanceC.RelatedFields + "#" + fcEndBalanceC.FldClientID;
            fcEndBalanceC.RelatedFields += fcDfrAftCorrectionsD.FldClientID + "#" + fcDfrAftCorrectionsC.FldClientID + "#" + fcEndBalanceD.FldClientID;

            // The bound row's Id column selects the months for the nested source; the cast needs a
            // DataRowView item with an int Id.
            int accountId = (int)(((((sender as FormView).DataItem) as DataRowView).Row)["Id"]);
            SqlDataSource dtSetTurnoversByMonth = ((sender as FormView).FindControl("dtSetTurnoversByMonth") as SqlDataSource);
            dtSetTurnoversByMonth.SetSql(SQLAcnTurnoversMonths(accountId));
        }
        catch { }
    }

    /// <summary>
    /// Header and footer items are skipped because only data items contain fldDebit and fldCredit.
    /// The yearly total cells are found five Parent levels up, so this lookup depends on the exact
    /// nesting of the repeater inside the form.
    /// </summary>
    protected void rptAccTurnovers_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Cell fldTtlDebit = e.Item.Parent.Parent.Parent.Parent.Parent.FindControl("fldTtlDebit") as Cell;
            Cell fldTtlCredit = e.Item.Parent.Parent.Parent.Parent.Parent.FindControl("fldTtlCredit") as Cell;
            Cell fldDebit = e.Item.FindControl("fldDebit") as Cell;
            Cell fldCredit = e.Item.FindControl("fldCredit") as Cell;
            fldDebit.RelatedFields += fldTtlDebit.FldClientID;
            fldCredit.RelatedFields += fldTtlCredit.FldClientID;
        }
    }

    /// <summary>
    /// -1 means the id was never set; ViewState keeps the value across postbacks of this page.
    /// </summary>
    protected int SelectedAccountId
    {
        get { return ViewState["SelectedAccountId"] != null ? (int)ViewState["SelectedAccountId"] : -1; }
        set { ViewState["SelectedAccountId"] = value; }
    }
    /// <summary>
    /// This runs a database query on every read. Ids -1 and 0 skip the query. An unknown id (no
    /// rows), a NULL flag whose string form is empty, or any database error all fall to the empty
    /// catch and give false.
    /// </summary>
    protected bool SelectedAccountIdGroup
    {
        get
        {
            bool accumulative = false;
            if (SelectedAccountId != -1 && SelectedAccountId != 0)
            {
                try
                {
                    DataTable table = DbServer.Main.GetDataTable(SQLIsAcnAccumulative(SelectedAccountId));
                    accumulative = bool.Parse(table.Rows[0]["Accumulative"].ToString());
                }
                catch { }
            }
            return accumulative;
        }
    }

    /// <summary>
    /// This returns a format with positive;negative;zero sections, chosen by a flag that must
    /// stringify to True or False. With true, 1234.5 shows as 1,234.50, a negative shows blank, and
    /// zero shows 0.00. With false, only positives show.
    /// </summary>
    public string DebitFormat(object debit)
    {
        if (bool.Parse(debit.ToString()))
            return "{0:#,##0.00; ;#,##0.00}";
        else
            return "{0:#,##0.00; ; }";
    }

    /// <summary>
    /// This mirrors DebitFormat: positives are blank, and the negative section has no minus sign,
    /// so -300 shows as 300.00. Zero shows 0.00 only when the flag is false, so a zero balance
    /// appears on exactly one side.
    /// </summary>
    public string CreditFormat(object debit)
    {
        if (bool.Parse(debit.ToString()))
            return "{0: ;#,##0.00; }";
        else
            return "{0: ;#,##0.00;#,##0.00}";
    }

    /// <summary>
    /// This returns one row per stored month of the account, ordered by month number, with names
    /// joined from Months. A stored credit of -300 shows as 300 here, while the turnover queries
    /// add Debit and Credit as stored.
    /// </summary>
    private string SQLAcnTurnoversMonths(int accountId)
    {
        string sql = @"
                    select T1.Id, T1.MonthId, T2.Description MonthName, T1.Debit, -T1.Credit Credit
					from AccMonthTrnDC T1
						join Months T2 on T1.MonthId = T2.No
					where T1.AccountId = {0}
					order by T1.MonthId
                ";
        return string.Format(sql, accountId);
    }

    /// <summary>
    /// Every {0} is filled with the same id. The three helper CTEs aggregate without grouping, so
    /// each yields one row, and cross joining them with the account gives one row, or none for an
    /// unknown id. Example: IntBalance 1000, SumDebit 500, SumCredit -200 gives RmnLstDay 1300.
    /// Client corrections 50 and -20 give RmnAftClnCrrAdtTime 1330. An own correction of 10 plus 5
    /// recorded against this account via CrcCrsAccountId (negated to -5) gives RmnAftCrrAdtTime
    /// 1335, and an EndBalance of 1300 leaves DfrAftCorrections 35. ClnCorrectionsC is negated only
    /// in the final select.
    /// </summary>
    private string SQLAcnTurnovers(int accountId)
    {
        string sql = @"
                    with YearTurnover (SumDebit, SumCredit) as
					(
						select isnull(sum(isnull(Debit, 0)), 0), isnull(sum(isnull(Credit, 0)), 0)
						from accMonthTrnDC
						where AccountId = {0}
					),
					ThisAccountCorrections (CrcAmount) as
					(
						select sum(isnull(CrcAmount, 0))
						from AccAnlData
						where AccountId = {0}
					),
					OtherAccountCorrections (CrcAmount) as
					(
						select -sum(isnull(CrcAmount, 0))
						from AccAnlData
						where CrcCrsAccountId = {0}
					),
					Turnovers
					(
						Id, Name, Debit, YrDebitSum, YrCreditSum, YrSumDfr, IntBalance, EndBalance, ClnCorrectionsD, ClnCorrectionsC, ClnCorrectionsDfr,
						AnlDtNtAdtSum, TrnComment, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, DfrAftCorrections
					) as
					(
						select T1.Id, T1.No + ' - ' + T1.Name, T1.Debit, T2.SumDebit, T2.SumCredit, T2.SumDebit + T2.SumCredit, isnull(T1.IntBalance, 0), isnull(T1.EndBalance, 0),
							isnull(T1.ClnCorrectionD, 0), isnull(T1.ClnCorrectionC, 0), isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
							isnull(T1.AnlDtNtAdtSum, 0), T1.TrnComment, 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit,	-- Likutis audituojamų metų paskutinei dienai 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
							isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
						from Accounts T1 
							cross join YearTurnover T2
							cross join ThisAccountCorrections T3 
							cross join OtherAccountCorrections T4
						where T1.Id = {0}
					)
					select Id, Name, Debit, IntBalance, YrDebitSum, YrCreditSum, YrSumDfr, RmnLstDay, ClnCorrectionsD, -ClnCorrectionsC ClnCorrectionsC, ClnCorrectionsDfr,
						AnlDtNtAdtSum, RmnAftClnCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, RmnAftCrrAdtTime, EndBalance, DfrAftCorrections, TrnComment
					from Turnovers
                ";
        return string.Format(sql, accountId);
    }

    /// <summary>
    /// This runs the same per-account arithmetic for every account, using grouped CTEs and left
    /// joins so that accounts without turnover still get a row. It then sums four balances over the
    /// ids returned by SubAccounts({0}). The single result row carries the group's own Id and
    /// AnlDtGnrComment. Dfr1 and Dfr2 are differences of the sums; for example, RmnLstDay 5000 and
    /// RmnAftCrrAdtTime 4800 give Dfr2 200. An id missing from Accounts yields no row.
    /// </summary>
    private string SQLSumAccounts(int id)
    {
        string sql = @"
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
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0),	-- Likutis audituojamų metų paskutinei dienai 
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
							isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
						from Accounts T1 
							left join YearTurnover T2 on T1.Id = T2.AccountId
							left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
							left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
					),
                    CTE(IntBalance, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime) as
                    (
	                    select sum(isnull(T1.IntBalance, 0)) IntBalance, sum(isnull(T1.RmnLstDay, 0)) RmnLstDay, sum(isnull(T1.RmnAftClnCrrAdtTime, 0)) RmnAftClnCrrAdtTime,
		                    sum(isnull(T1.RmnAftCrrAdtTime, 0)) RmnAftCrrAdtTime
	                    from Turnovers T1
		                    join SubAccounts({0}) T2 on T2.Id = T1.Id
                    )
                    select T2.Id, T1.Intbalance, T1.RmnLstDay, T1.RmnAftClnCrrAdtTime, T1.RmnAftCrrAdtTime, (T1.RmnLstDay - T1.RmnAftClnCrrAdtTime) Dfr1, 
	                    (T1.RmnLstDay - T1.RmnAftCrrAdtTime) Dfr2, T2.AnlDtGnrComment
                    from CTE T1
	                    join Accounts T2 on T2.Id = {0}
                ";
        return string.Format(sql, id);
    }

    /// <summary>
    /// This returns one row for a known id and no rows otherwise, which SelectedAccountIdGroup
    /// turns into false.
    /// </summary>
    private string SQLIsAcnAccumulative(int id)
    {
        string sql = @"
                    select Accumulative
                    from Accounts
                    where Id = {0}
                ";
        return string.Format(sql, id);
    }

    #region IExpandablePage Members

    /// <summary>
    /// Each member casts the master page to IExpandablePage and returns its tree, repeater, data
    /// source or query as this page's own.
    /// </summary>
    public Tree ExpandedNodes
    {
        get { return (Master as IExpandablePage).ExpandedNodes; }
    }

    public Repeater MainRepeater
    {
        get { return (Master as IExpandablePage).MainRepeater; }
    }

    public SqlDataSource MainDataSource
    {
        get { return (Master as IExpandablePage).MainDataSource; }
    }

    public string SqlMain()
    {
        return (Master as IExpandablePage).SqlMain(); 
    }

    #endregion
}
