/*
 * Shows monthly turnovers of the account named by Settings.SclScrPblAccountId next to matching
 * SclScrTurnovers rows. Page_Load loads the SQLMain result and turns its per-month figures into
 * running balances in RecalculateFields before binding. RecalculateFields also stores the last
 * running balance in sclScrTurnovers. During binding, the footer compares that value with
 * Settings.SclScrEndBalance. The footer also links cells through RelatedFields strings of
 * "#"-joined client ids, so an edit to credit, debit or balance cells is tied to every difference
 * cell.
 */
using System;
using System.Data;
using LantaVio;
using System.Collections.Generic;
using System.Web.UI.WebControls;

public partial class Add_SclScrTurnovers : AddPage
{
    /// <summary>
    /// Collects one "#"-joined triple per data row: interim balance, growing difference and monthly
    /// difference ids. It is filled in the footer pass and then appended to other cells'
    /// RelatedFields.
    /// </summary>
    private List<string> fcCollection;
    /// <summary>
    /// Last row's running IntBalance. It is set in RecalculateFields, which runs before DataBind
    /// raises the footer event that reads it. It stays 0 when no month rows exist.
    /// </summary>
    private decimal sclScrTurnovers;
    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            fcCollection = new List<string>();
            rptMain.DataSource = RecalculateFields();
            rptMain.DataBind();
             base.CellsData = new SclScrTurnoversCells();
        }
        catch
        {
            throw;
        }
    }
    /// <summary>
    /// Rows with a null Id are the opening-balance row. That row has MonthId 0, so with ordering by
    /// MonthId it comes first, and each month row can read row i-1. SQL gives each month only its
    /// own net figures, and this loop replaces them with running totals. Example: previous
    /// IntBalance 100, Credit 30, Debit 10 gives 120. Previous SclScrIntBalance 90, SclScrCredit 5,
    /// SclScrDebit 0 gives 95. DfrGrowing is 25, and with a previous DfrGrowing of 10, MthDfr is
    /// 15.
    /// </summary>
    protected DataTable RecalculateFields()
    {
        DataTable T = DbServer.Main.GetDataTable(SQLMain());
        for (int i = 0; i < T.Rows.Count; i++)
        {
            DataRow R = T.Rows[i];
            R.BeginEdit();
            if (!(R["Id"] is System.DBNull))
            {
                R["IntBalance"] = (decimal)T.Rows[i - 1]["IntBalance"] + ((decimal)R["Credit"] - (decimal)R["Debit"]);
                R["SclScrIntBalance"] = (decimal)T.Rows[i - 1]["SclScrIntBalance"] + ((decimal)R["SclScrCredit"] - (decimal)R["SclScrDebit"]);
                R["DfrGrowing"] = (decimal)R["IntBalance"] - (decimal)R["SclScrIntBalance"];
                R["MthDfr"] = (decimal)R["DfrGrowing"] - (decimal)T.Rows[i - 1]["DfrGrowing"];

                if (i == T.Rows.Count - 1)
                {
                    sclScrTurnovers = (decimal)R["IntBalance"];
                }
            }
            R.EndEdit();
        }
        return T;
    }
    protected void rptMain_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Cell fcCredit = (Cell)e.Item.FindControl("fcCredit");
            Cell fcCreditDfr = (Cell)e.Item.FindControl("fcCreditDfr");
            Cell fcDebit = (Cell)e.Item.FindControl("fcDebit");
            Cell fcDebitDfr = (Cell)e.Item.FindControl("fcDebitDfr");

            // Appends rather than assigns, so ids already set in markup are kept. Each credit or
            // debit cell is paired with its own difference cell.
            fcCredit.RelatedFields += fcCredit.FldClientID + "#" + fcCreditDfr.FldClientID;
            fcDebit.RelatedFields += fcDebit.FldClientID + "#" + fcDebitDfr.FldClientID;
        }

        if (e.Item.ItemType == ListItemType.Footer)
        {
            DataTable T = DbServer.Main.GetDataTable(SQLSclScrIntBalance());

            Cell fcSclScrEndBalance = (Cell)e.Item.FindControl("fcSclScrEndBalance");
            Cell fcDfr = (Cell)e.Item.FindControl("fcDfr");

            // Rows[0] of the Settings query is used, and isnull in that SQL turns a missing
            // balance into 0.
            fcSclScrEndBalance.Text = string.Format("{0:#,##0.00}", T.Rows[0]["SclScrEndBalance"]);
            // Difference = end balance from Settings minus the last running balance. For example,
            // 500 - 480 shows 20.
            fcDfr.Text = string.Format("{0:#,##0.00}", (decimal)T.Rows[0]["SclScrEndBalance"] - sclScrTurnovers);

            #region Formulas for difference
            for (int i = 0; i < rptMain.Controls.Count; i++)
            {
                Cell fcSclScrIntBalance = (Cell)rptMain.Controls[i].FindControl("fcSclScrIntBalance");
                Cell fcDfrGrowing = (Cell)rptMain.Controls[i].FindControl("fcDfrGrowing");
                Cell fcMthDfr = (Cell)rptMain.Controls[i].FindControl("fcMthDfr");

                // The code treats control index 1 as the opening-balance row, which has no monthly
                // difference cell. It links only its balance to its growing difference.
                if (i == 1)
                {
                    if (fcSclScrIntBalance != null && fcDfrGrowing != null)
                    {
                        fcSclScrIntBalance.RelatedFields += fcSclScrIntBalance.FldClientID + "#" + fcDfrGrowing.FldClientID;
                    }
                }
                else
                {
                    if (fcSclScrIntBalance != null && fcDfrGrowing != null && fcMthDfr != null)
                    {
                        fcCollection.Add(fcSclScrIntBalance.FldClientID + "#" + fcDfrGrowing.FldClientID + "#" + fcMthDfr.FldClientID);
                    }
                }
            }

            // The opening row's balance cell gets every collected triple, so changing it reaches
            // the differences of all months.
            Cell fcFcSclScrIntBalance = (Cell)rptMain.Controls[1].FindControl("fcSclScrIntBalance");
            if (fcFcSclScrIntBalance != null)
            {
                for (int i = 0; i < fcCollection.Count; i++)
                {
                    fcFcSclScrIntBalance.RelatedFields += "#" + fcCollection[i];
                }
            }
                
            // Every row whose credit and debit cells are both found also gets all triples, because
            // its change shifts the running balances of the months after it.
            for (int i = 0; i < rptMain.Controls.Count; i++)
            {
                Cell fcCredit = (Cell)rptMain.Controls[i].FindControl("fcCredit");
                Cell fcDebit = (Cell)rptMain.Controls[i].FindControl("fcDebit");

                if (fcCredit != null && fcDebit != null)
                {
                    for (int j = 0; j < fcCollection.Count; j++)
                    {
                        fcCredit.RelatedFields += "#" + fcCollection[j];
                        fcDebit.RelatedFields += "#" + fcCollection[j];
                    }
                }
            }
            #endregion

            fcSclScrEndBalance.RelatedFields += fcSclScrEndBalance.FldClientID + "#" + fcDfr.FldClientID;
        }
    }
    #endregion Events

    #region Private
    private string SQLMain()
    {
        // Q1 takes the account's monthly turnovers with credit negated. Q2 starts with one opening
        // row built from Accounts.IntBalance (negated) and Settings.SclScrIntBalance. It then adds
        // one row per month that also has a SclScrTurnovers row, since the join is inner.
        return @"
			with Q1(Id, AccountId, MonthId, MonthNo, MonthName, Credit, Debit) as
			(
				select T1.Id, T1.AccountId, T1.MonthId, T2.No, T2.Description, -T1.Credit, T1.Debit
				from AccMonthTrnDC T1
					join Months T2 on T1.MonthId = T2.No
				where T1.AccountId in (select SclScrPblAccountId from Settings)		
			),
			Q2(Id, MonthId, MonthName, Credit, SclScrCredit, Dfr, Debit, SclScrDebit, Dfr2, IntBalance, SclScrIntBalance, DfrGrowing, MthDfr) as
			(

				select null, 0,'Likutis', null, null, null, null, null, null, isnull(-T1.IntBalance, 0), isnull(T2.SclScrIntBalance, 0),
					isnull(-T1.IntBalance, 0) - isnull(T2.SclScrIntBalance, 0), null
				from Accounts T1
					join Settings T2 on T1.Id = T2.SclScrPblAccountId
				where T1.Id = (select SclScrPblAccountId from Settings)

				union all

				select T2.Id, Q1.MonthId, Q1.MonthName, isnull(Q1.Credit, 0) , isnull(-T2.Credit, 0) , isnull(Q1.Credit, 0) + isnull(T2.Credit, 0),
					isnull(Q1.Debit, 0), isnull(T2.Debit, 0), isnull(Q1.Debit, 0) - isnull(T2.Debit, 0),
					(isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0)),
					(isnull(T2.Credit, 0) - isnull(T2.Debit, 0)),
					(isnull(T3.IntBalance, 0) + (isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0))) - isnull(T4.SclScrIntBalance, 0) + (isnull(T2.Credit, 0) - isnull(T2.Debit, 0)),
					((isnull(T3.IntBalance, 0) + (isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0))) - isnull(T4.SclScrIntBalance, 0) + (isnull(T2.Credit, 0) - isnull(T2.Debit, 0))) - (isnull(T3.IntBalance, 0) - isnull(T4.SclScrIntBalance, 0))
				from Q1
					join SclScrTurnovers T2 on Q1.MonthId = T2.MonthId
					cross join Accounts T3
					cross join Settings T4
				where T3.Id = (select SclScrPblAccountId from Settings)
			)
			select *
			from Q2
			order by MonthId
        ";
    }
    private string SQLSclScrIntBalance()
    {
        return "select isnull(SclScrEndBalance, 0) SclScrEndBalance from Settings";
    }
    #endregion
}
