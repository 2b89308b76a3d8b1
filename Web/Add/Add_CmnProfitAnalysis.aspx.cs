/*
 * Builds a monthly sales profit table with a totals footer, both drawn from account turnover.
 * Page_Load gives the monthly query to the repeater's data source. When the footer binds, the
 * handler runs a separate totals query and fills four labels. Both queries pick income and cost
 * accounts through the profit ids held in Settings, and both inner-join monthly income to monthly
 * cost, so the footer totals cover exactly the months the rows show.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using LantaVio;
public partial class Add_CmnProfitAnalysis : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // There is no IsPostBack check, so the query is reassigned on postbacks as well as on the
        // first request.
        dtSrcCmnProfitAnalysis.SetSql(SQLMain());    
    }

    protected void rptCmnProfitAnalysis_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Header and item rows are bound from the data source; only the footer needs the separate
        // totals query.
        if (e.Item.ItemType == ListItemType.Footer)
        {
            Label lblDebit = (Label)e.Item.FindControl("lblDebit");
            Label lblCredit = (Label)e.Item.FindControl("lblCredit");
            Label lblCmnIncome = (Label)e.Item.FindControl("lblCmnIncome");
            Label lblCmnIncPercents = (Label)e.Item.FindControl("lblCmnIncPercents");

            DataTable tbl = DbServer.Main.GetDataTable(SQLTotal());

            if (tbl.Rows.Count > 0)
            {
                // The Debit and Credit labels receive the Income and Cost columns, not raw debit
                // and credit sums.
                lblDebit.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["Income"]);
                lblCredit.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["Cost"]);
                lblCmnIncome.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["CmnIncome"]);
                // P2 multiplies the ratio by 100, so 0.25 is shown as 25.00 with a percent sign.
                lblCmnIncPercents.Text = string.Format("{0:P2}", tbl.Rows[0]["CmnIncPercent"]);
            }
        }
    }    


    /// <summary>
    /// Income is the negated sum of Credit plus Debit and cost is the plain sum; for example,
    /// income-account turnover of Credit -500 and Debit 100 gives Income 400. A month with income
    /// but no cost, or the reverse, drops out through the inner join. The percent is forced to zero
    /// when income is zero, which avoids division by zero; income 1000 and cost 750 give CmnIncome
    /// 250 and a percent of 0.25.
    /// </summary>
    private string SQLMain()
    {
        string sql =
            @"
            with Income(Id) as
			(
				select T1.Id
				from Accounts T1
					join Settings T2 on T1.BlnProfitId = T2.SlsIncBlnProfitId 
			),
			Cost(Id) as
			(
				select T1.Id
				from Accounts T1
					join Settings T2 on T1.BlnProfitId = T2.SlsCstBlnProfitId
			),
			SlsIncome(MonthId, MonthNo, MonthName, Income) as
			(
				select T1.MonthId, T2.No, T2.Description,  -sum((isnull(T1.Credit, 0) + isnull(T1.Debit, 0)))
				from AccMonthTrnDC T1
					join Months T2 on T1.MonthId = T2.No
					join Income on T1.AccountId = Income.Id
				group by T1.MonthId, T2.No, T2.Description
			),
			SlsCost(MonthId, MonthNo, MonthName, Cost) as
			(
				select T1.MonthId, T2.No, T2.Description, sum((isnull(T1.Credit, 0) + isnull(T1.Debit, 0)))
				from AccMonthTrnDC T1
					join Months T2 on T1.MonthId = T2.No
					join Cost on T1.AccountId = Cost.Id
				group by T1.MonthId, T2.No, T2.Description
			),
			Q(MonthNo, MonthName, Income, Cost, CmnIncome, CmnIncPercents) as
			(
				select T1.MonthNo, T1.MonthName, T1.Income, T2.Cost, T1.Income - T2.Cost, 
					case T1.Income
						when 0 then 0
						else (T1.Income - T2.Cost) / T1.Income
					end
				from SlsIncome T1
					join SlsCost T2 on T1.MonthId = T2.MonthId
			)
			select *
			from Q
			order by MonthNo
        ";


        return sql;
    }

    /// <summary>
    /// Repeats SQLMain's account and month steps, then sums the joined months into one row. The
    /// percent is computed from the totals, so it is not the mean of the monthly percents.
    /// </summary>
    private string SQLTotal()
    {
        string sql =
            @"
				with Income(Id) as
				(
					select T1.Id
					from Accounts T1
						join Settings T2 on T1.BlnProfitId = T2.SlsIncBlnProfitId 
				),
				Cost(Id) as
				(
					select T1.Id
					from Accounts T1
						join Settings T2 on T1.BlnProfitId = T2.SlsCstBlnProfitId
				),
				SlsIncome(MonthId, MonthNo, MonthName, Income) as
				(
					select T1.MonthId, T2.No, T2.Description,  -sum((isnull(T1.Credit, 0) + isnull(T1.Debit, 0)))
					from AccMonthTrnDC T1
						join Months T2 on T1.MonthId = T2.No
						join Income on T1.AccountId = Income.Id
					group by T1.MonthId, T2.No, T2.Description
				),
				SlsCost(MonthId, MonthNo, MonthName, Cost) as
				(
					select T1.MonthId, T2.No, T2.Description, sum((isnull(T1.Credit, 0) + isnull(T1.Debit, 0)))
					from AccMonthTrnDC T1
						join Months T2 on T1.MonthId = T2.No
						join Cost on T1.AccountId = Cost.Id
					group by T1.MonthId, T2.No, T2.Description
				),
				Q(Income, Cost, CmnIncome) as
				(
					select sum(T1.Income), sum(T2.Cost), sum(Income - Cost)
					from SlsIncome T1
						join SlsCost T2 on T1.MonthId = T2.MonthId
				)
				select Income, Cost, CmnIncome, case Income when 0 then 0 else CmnIncome / Income end CmnIncPercent
				from Q
			";


        return sql;
    }    
}
