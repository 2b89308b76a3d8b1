/*
 * Builds a nested audit summary report for the audit field whose id is in the AdtFieldId query
 * string. Page_Load first sets the query for the outer repeater: the group nodes of the balance
 * and profit tree that the field's accounts fall under. It then checks whether any of the field's
 * accounts fall outside those groups and, if so, shows their numbers in ErrorMsg. For each outer
 * row, rptBlnProfit_ItemDataBound sets an account-level query on the inner data source, keyed by
 * that group's Id. rptBlnProfitItems_ItemDataBound fills each inner row's comments and the inner
 * footer's totals, using SQL text built by the private SQL methods.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;

public partial class FldAudit : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        int adtFieldId;
        // A missing or non-numeric AdtFieldId skips all setup, so no data source query is set and
        // no error text is written.
        if (int.TryParse(Request.QueryString["AdtFieldId"], out adtFieldId))
        {
            try
            {
                // The outer query is set before the coverage check, so an uncovered-account error
                // does not stop it from being assigned.
                dtSrcBlnProfit.SetSql(SQLBlnProfit(adtFieldId));
                // Each row returned holds one account number (No) that belongs to the audit field
                // and has a BlnProfitId, but is not reached from any summary group.
                DataTable notAllAdtFields = DbServer.Main.GetDataTable(SQLNotAllAdtFieldsIncluded());
                if(notAllAdtFields.Rows.Count > 0)
                {
                    string accns = "";
                    int i = 0;
                    // The counter i tracks the row position so the separator goes only between
                    // entries, e.g. rows 241 and 2420 give "241, 2420".
                    foreach (DataRow adr in notAllAdtFields.Rows)
                    {
                        accns += adr[0].ToString();
                        if (i < (notAllAdtFields.Rows.Count - 1))
                        {
                            accns += ", ";
                        }
                        i += 1;
                    }
                    // The exception only carries the message to the catch below, which puts the
                    // account list into ErrorMsg.
                    throw new Exception("Į suvestinę nepatenka šios audito srities sąskaitos: " + accns + ".");
                }
            }
            catch (Exception exc)
            {
                ErrorMsg.Text = exc.Message;
            }
        }
    }

    /// <summary>
    /// Runs for each outer repeater row and points that row's inner data source at the accounts of
    /// its group.
    /// </summary>
    protected void rptBlnProfit_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem ||
            e.Item.ItemType == ListItemType.Item)
        {
            // Header, footer and separator items have no DataItem, which is why the item-type
            // check comes first; Id must be a boxed int or the cast throws.
            int adtPrgSmrId = (int)((e.Item.DataItem as DataRowView).Row["Id"]);
            SqlDataSource dtSrcBlnProfitItems = e.Item.FindControl("dtSrcBlnProfitItems") as SqlDataSource;
            dtSrcBlnProfitItems.SetSql(SQLBlnProfitAccounts(adtPrgSmrId));
        }
    }
    /// <summary>
    /// Data rows get their comment list and footer rows get the group totals; other item types are
    /// left as they are.
    /// </summary>
    protected void rptBlnProfitItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.AlternatingItem) ||
           (e.Item.ItemType == ListItemType.Item))
        {
            int parentId = (int)((e.Item.DataItem as DataRowView).Row["Id"]);
            SqlDataSource dtSrcBlnProfitComments = e.Item.FindControl("dtSrcBlnProfitComments") as SqlDataSource;
            BulletedList blComments = e.Item.FindControl("blComments") as BulletedList;
            // The comment query runs once here only to count rows, and is set on the data source
            // only when it returns something; otherwise the bulleted list is hidden so an empty
            // list is not rendered.
            if(DbServer.Main.GetDataTable(SQLComments(parentId)).Rows.Count > 0)
            {
                dtSrcBlnProfitComments.SetSql(SQLComments(parentId));
            }
            else
            {
                blComments.Visible = false;
            }
        }
        if (e.Item.ItemType == ListItemType.Footer)
        {
            int parentId = 0;
            // The group id is read from a HiddenField found in the repeater's first control. If it
            // is not there, parentId stays 0, which SQLFooter turns into a null @Id.
            if (e.Item.Parent.Controls[0].FindControl("hfParentId") is HiddenField)
            {
                parentId = int.Parse((e.Item.Parent.Controls[0].FindControl("hfParentId") as HiddenField).Value);
            }

            System.Web.UI.HtmlControls.HtmlTableCell tdAcnData = e.Item.FindControl("tdAcnData") as System.Web.UI.HtmlControls.HtmlTableCell;
            System.Web.UI.HtmlControls.HtmlTableCell tdAdtResults = e.Item.FindControl("tdAdtResults") as System.Web.UI.HtmlControls.HtmlTableCell;
            System.Web.UI.HtmlControls.HtmlTableCell tdDfr = e.Item.FindControl("tdDfr") as System.Web.UI.HtmlControls.HtmlTableCell;
            System.Web.UI.HtmlControls.HtmlTableCell tdVrfAmount = e.Item.FindControl("tdVrfAmount") as System.Web.UI.HtmlControls.HtmlTableCell;
            System.Web.UI.HtmlControls.HtmlTableCell tdVrfPercents = e.Item.FindControl("tdVrfPercents") as System.Web.UI.HtmlControls.HtmlTableCell;
            System.Web.UI.HtmlControls.HtmlTableCell tdVerification = e.Item.FindControl("tdVerification") as System.Web.UI.HtmlControls.HtmlTableCell;
            LantaVio.Cell fcAdtPrgSmrComment = e.Item.FindControl("fcAdtPrgSmrComment") as LantaVio.Cell;

            try
            {
                // With a null @Id, the final cross join finds no BlnProfit row, so dt is empty and
                // the footer cells keep their markup content.
                DataTable dt = DbServer.Main.GetDataTable(SQLFooter(parentId));
                fcAdtPrgSmrComment.RowId = parentId;
                if (dt.Rows.Count > 0)
                {
                    DataRow dr =  dt.Rows[0];
                    fcAdtPrgSmrComment.Text = dr["AdtPrgSmrComment"].ToString();
                    // A DBNull Amount converts to an empty string, so a null from SQLFooter
                    // (unfinished check or zero divisor) shows the fixed placeholder text instead
                    // of a number.
                    if (dr["Amount"].ToString().ToUpper() != "NULL" && dr["Amount"].ToString() != "")
                    {
                        // The format has three sections: positive 1234.5 gives "(D) 1,234.50",
                        // negative -1234.5 gives "(K) 1,234.50" with no minus sign, and zero gives
                        // "0.00". Separators follow the current culture.
                        tdVerification.InnerText = string.Format("{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}", dr["Amount"]);
                    }
                    else
                    {
                        tdVerification.InnerHtml = "(patikrinimas<br />nebaigtas)";
                    }
                    
                    tdAcnData.InnerText = string.Format("{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}", dr["AcnData"]);
                    tdAdtResults.InnerText = string.Format("{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}", dr["AdtResults"]);
                    tdDfr.InnerText = string.Format("{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}", dr["Dfr"]);
                    tdVrfAmount.InnerText = string.Format("{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}", dr["VrfAmount"]);
                    // VrfPercents is a ratio, so P2 multiplies by 100: 0.7407 becomes about "74.07
                    // %".
                    tdVrfPercents.InnerText = string.Format("{0:P2}", dr["VrfPercents"]);
                }
            }
            catch(Exception)
            {
            }
        }
    }

    #region SQL
    /// <summary>
    /// Recursive CTE R starts from the distinct BlnProfitId values of the field's accounts and
    /// repeatedly adds each node's ParentId, climbing to the root. A root's null ParentId joins
    /// nothing, so the recursion ends there. R1 keeps those nodes from vwAllBlnProfit, labels them
    /// "FllCode - Name" and counts directly attached accounts in HasAcn. Only nodes with
    /// AdtPrgSmrGroup = 1 are returned, ordered by Sort. Ancestors shared by several accounts
    /// appear in R more than once, but "Id in" returns each node once.
    /// </summary>
    private string SQLBlnProfit(int adtFieldId)
    {
        return string.Format(@"
					declare @AF dtId

					select @AF = {0};

					with R (BlnProfitId) as
					(
						select distinct BlnProfitId
						from Accounts T1
						where AdtFieldId = @AF
							
						union all

						select ParentId
						from BlnProfit T1
							join R on R.BlnProfitId = T1.Id
					),
					R1(Id, Name, AdtPrgSmrComment, AdtPrgSmrGroup, HasAcn, Sort) as
					(
						select Id, FllCode + ' - ' + Name Name, AdtPrgSmrComment, AdtPrgSmrGroup,
							(select count(*) from Accounts where BlnProfitId = T1.Id) HasAcn, Sort
						from vwAllBlnProfit T1
						where Id in (select * from R)
					)
					select *
					from R1
					where AdtPrgSmrGroup = 1
					order by Sort
                ", adtFieldId.ToSql());
    }

    private string SQLBlnProfitAccounts(int BlnProfitItemsId)
    {
        int adtFieldId;
        string adtField = int.TryParse(Request.QueryString["AdtFieldId"], out adtFieldId) ? adtFieldId.ToString() : "null";
        // Per account, A (RmnAftClnCrrAdtTime) is IntBalance plus the year's debit and credit sums
        // plus client corrections D and C. B (RmnAftCrrAdtTime) adds corrections booked on the
        // account itself and the negated corrections where it is the counter account
        // (CrcCrsAccountId). Example: 100 + 50 + (-20) + 5 = A 135; with own correction 10 and
        // counter-side -3, B = 142 and C = B - A = 7. E is 0 if SumRegistered and SumByDocs are
        // both 0, or if AnlDtNtAdtSum (F) is null; otherwise it is (A, or B when A is 0) - F, so F
        // 35 gives 100 and VrfPercents 100/135 = 0.7407.
        return string.Format(@"
				declare @AF dtId, @Id dtId

				select @AF = {0}, @Id = {1}; --8, 19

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
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				X (Id, SumRegistered, SumByDocs) as
				(
					select T1.Id,  sum(isnull(T2.SumRegistered, 0)), -- G
									sum(isnull(T2.SumByDocs, 0)) -- H
					from Accounts T1
						left join AccAnlData T2 on T2.AccountId = T1.Id
						--join Turnovers T3 on T3.Id = T1.Id
					where T1.BlnProfitId is not null
						and T1.AdtFieldId = @AF
					group by T1.Id
				),
				--select * From X where Id = 5,
				Y (Id, CustomId, No, Name, AcnData, AdtResults, Dfr, VrfAmount, VrfPercents, RowType, Sort) as
				(
					select distinct T1.Id, T1.ParentId, FllCode, convert(varchar(max), FllCode + ' - ' + T1.Name), convert(numeric(12, 2), 0), convert(numeric(12, 2), 0),
						convert(numeric(12, 2), 0), convert(numeric(12, 2), 0), convert(numeric(12, 4), 0), 0, convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), T.Id))) + convert(varchar (100), T.Id))
					from SubBlnProfit(@Id) T
						join vwAllBlnProfit T1 on T.Id = T1.Id 
						join Accounts T2 on T1.Id = T2.BlnProfitId
					where T1.Id <> @Id
						and T1.Id = (select case when (select ParentId from BlnProfit where Id = @Id) is null then @Id else T1.Id end)

					union all

					select T1.Id, T2.BlnProfitId, convert(varchar(max), T2.No), convert(varchar(max), T2.Name),
						convert(numeric(12, 2), T4.RmnAftClnCrrAdtTime), --A
						convert(numeric(12, 2), T4.RmnAftCrrAdtTime), --B
						convert(numeric(12, 2), (T4.RmnAftCrrAdtTime-T4.RmnAftClnCrrAdtTime)), --C=B-A
						convert(numeric(12, 2),case when (T1.SumRegistered = 0 and T1.SumByDocs = 0) -- E = 0 if G and H = 0
						then 0
						else --E = 'Patikrinimas nebaigtas' if F is null
							case when(T2.AnlDtNtAdtSum is null)
							then 0
							else --E= A or B - F
								(case when T4.RmnAftClnCrrAdtTime = 0 then T4.RmnAftCrrAdtTime else T4.RmnAftClnCrrAdtTime end) - isnull(T2.AnlDtNtAdtSum, 0)
							end
						end),
						convert(numeric(12, 4),
						(case when (T4.RmnAftClnCrrAdtTime = 0 and T4.RmnAftCrrAdtTime = 0 )
							then 0 
							else 
							 --E/(A or B)
							(case when (T1.SumRegistered = 0 and T1.SumByDocs = 0) -- E = 0 if G and H = 0
								then 0
								else --E = 'Patikrinimas nebaigtas' if F is null
									case when(T2.AnlDtNtAdtSum is null)
									then 0
									else --E= A or B - F
										(case when T4.RmnAftClnCrrAdtTime = 0 then T4.RmnAftCrrAdtTime else T4.RmnAftClnCrrAdtTime end) - isnull(T2.AnlDtNtAdtSum, 0)
									end
								end
							)/(case when T4.RmnAftClnCrrAdtTime = 0 then T4.RmnAftCrrAdtTime else T4.RmnAftClnCrrAdtTime end)
							end)
						),
						1, 
						convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), T2.BlnProfitId))) + convert(varchar (100), T2.BlnProfitId))
						+ '$' + convert(varchar(max), T2.No)
					from X T1
						join Accounts T2 on T2.Id = T1.Id
						join SubBlnProfit(@Id) T3 on T2.BlnProfitId = T3.Id
						join Turnovers T4 on T4.Id = T2.Id
						where T2.BlnProfitId = (select case when (select ParentId from BlnProfit where Id = @Id) is null then @Id else T2.BlnProfitId end)
				)
				select *, @Id AdtPrgSmrGroupId
				from Y
				order by Sort

			", adtField, BlnProfitItemsId);
    }
    /// <summary>
    /// UNION ALL keeps duplicate texts. The column is named Comment from the first select, and both
    /// parts skip null comments.
    /// </summary>
    private string SQLComments(int AccountId)
    {
        return string.Format(@"
            select OthNotes as Comment
            from AccAnlData
            where AccountId = {0}
	            and OthNotes is not null

            union all

            select AnlDtGnrComment
            from Accounts 
            where Id = {0}
	            and AnlDtGnrComment is not null
            ", AccountId);
        
    }

    /// <summary>
    /// An id of 0 becomes SQL null, which yields no result row (see the footer handler).
    /// </summary>
    private string SQLFooter(int? blnProfitParentId)
    {
        // @done becomes 1 when, in the SubBlnProfit(@Id) set, some account has a null TrnComment
        // and some monthly turnover row has both Debit and Credit null; Amount is then null.
        // Unlike the per-account query, X is not filtered by audit field. An account whose F is
        // null adds null to the E sum, and SUM skips it. X1 has no GROUP BY, so it always yields
        // one row.
        return string.Format(@"
				declare @AF dtId, @Id dtId, @done dtBoolean
				select /*@AF = {0},*/ @Id = {0}, --8, 19
				@done=0
				--Patikrinimas nebaigtas
				if
					(
						exists
						(
							select * from Accounts T1
							join SubBlnProfit(@Id) T2 on T2.Id = T1.BlnProfitId
							where TrnComment is null
						)
						and exists
						(
							select T1.* from AccMonthTrnDc T1
								join Accounts T2 on T1.AccountId = T2.Id
								join SubBlnProfit(@Id) T3 on T3.Id = T2.BlnProfitId
							where T1.Debit is null and T1.Credit is null 
						)
					)
					begin select @done = 1 end;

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
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				X (Id, SumRegistered, SumByDocs) as
				(
					select T1.Id,  sum(isnull(T2.SumRegistered, 0)), -- G
									sum(isnull(T2.SumByDocs, 0)) -- H
					from Accounts T1
						left join AccAnlData T2 on T2.AccountId = T1.Id
					where T1.BlnProfitId is not null
					--	and T1.AdtFieldId = @AF
					group by T1.Id
				),
				X1 (AcnData, AdtResults, Dfr, VrfAmount) as
				(
					select 
						convert(numeric(12, 2), sum(T4.RmnAftClnCrrAdtTime)), --A
						convert(numeric(12, 2), sum(T4.RmnAftCrrAdtTime)), --B
						convert(numeric(12, 2), sum(T4.RmnAftCrrAdtTime-T4.RmnAftClnCrrAdtTime)), --C=B-A
						convert(numeric(12, 2),
						sum(
						case when (T1.SumRegistered = 0 and T1.SumByDocs = 0) -- E = 0 if G and H = 0
						then 0
						else --E = 'Patikrinimas nebaigtas' if F is null
							case when(T2.AnlDtNtAdtSum is null)
							then null
							else --E= (A or B) - F
								(case when T4.RmnAftClnCrrAdtTime = 0 then T4.RmnAftCrrAdtTime else T4.RmnAftClnCrrAdtTime end) - T2.AnlDtNtAdtSum
							end
						end))
					from X T1
						join Accounts T2 on T2.Id = T1.Id
						join SubBlnProfit(@Id) T3 on T2.BlnProfitId = T3.Id
						join Turnovers T4 on T4.Id = T2.Id
						where T2.BlnProfitId = (select case when (select ParentId from BlnProfit where Id = @Id) is null then @Id else T2.BlnProfitId end)
				)
				select 
				case when @done = 1 then null
				else
					convert(numeric(12, 2),case when((T1.AcnData = 0 and T1.AdtResults = 0) or T1.VrfAmount = 0)
						then null
						else --(Skirtumas / Eurais)*(A or B)
							T1.Dfr/T1.VrfAmount *(case when T1.AcnData = 0 then T1.AdtResults else T1.AcnData end)
						end)
				end Amount,
				T1.AcnData, T1.AdtResults, T1.Dfr, T1.VrfAmount,
				convert(numeric(12, 4), case when T1.AcnData =0 then 
							case when T1.AdtResults = 0 then 0
							else T1.VrfAmount / T1.AdtResults end 
						else T1.VrfAmount / T1.AcnData end) VrfPercents,
				T2.AdtPrgSmrComment
				from X1 T1
					cross join BlnProfit T2
					where T2.Id = @Id
				",  (blnProfitParentId == 0) ? "null" : blnProfitParentId.ToString());
    }

    /// <summary>
    /// Amount is Dfr / VrfAmount * (A, or B when A is 0): Dfr 7, VrfAmount 100 and A 135 give 9.45.
    /// It is null when A and B are both 0 or VrfAmount is 0. VrfPercents is VrfAmount over A, or
    /// over B when A is 0, and 0 when both are 0.
    /// </summary>
    private string SQLNotAllAdtFieldsIncluded()
    {
        // R climbs from the field's accounts to all their ancestors. R1 keeps the ancestors marked
        // AdtPrgSmrGroup = 1 and walks back down to their descendants. R2 then adds the field's
        // accounts hanging under those nodes as RowType 1 rows. Any field account with a
        // BlnProfitId that does not appear in SummaryAccounts is returned by its No.
        return string.Format(@"
					declare @AF dtId, @Id dtId

					select @AF = {0};

					with R (BlnProfitId) as
					(
						select distinct BlnProfitId
						from Accounts T1
						where AdtFieldId = @AF
							
						union all

						select ParentId
						from BlnProfit T1
							join R on R.BlnProfitId = T1.Id
					),
					R1(Id, ParentId) as
					(
						select Id, 	ParentId
						from BlnProfit T1
						where Id in (select * from R)
							and AdtPrgSmrGroup = 1

						union all 
						
						select T1.Id, T1.ParentId
						from vwAllBlnProfit T1
							join R1 on T1.ParentId = R1.Id
					),
					R2 (Id, RowType) as
					(
						select Id, 0
						from R1

						union all

						select T1.Id, 1
						from Accounts T1
							join R2 on T1.BlnProfitId = R2.Id
						where AdtFieldId = @AF

					),
					SummaryAccounts (Id) as
					(
						select distinct Id from R2 where RowType = 1
					),
					AllAdtFieldAccounts(Id) as
					(
						select Id
						from Accounts 
						where AdtFieldId = @AF and BlnProfitId is not null
					)
					select No
					from Accounts
					where Id in 
						(
							select Id
							from AllAdtFieldAccounts 
							where Id not in (select * from SummaryAccounts)
						)
				", Request.QueryString["AdtFieldId"]);
    }
    #endregion
}
