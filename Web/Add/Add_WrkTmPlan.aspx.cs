/*
 * Shows an expandable tree of audit procedures with planned, executed and verified durations and
 * dates. Page_Load loads status classifications and picks a per-role session key. On the first
 * request it collapses the tree and gives the data source the SQL from SqlMain. SqlMain returns
 * only roots and children of expanded nodes, and users other than role 1 see only roots where they
 * are executor or verifier. ItemDataBound then shows status, group or leaf cells per row and fills
 * the footer from SQLFooter totals. The IExpandablePage members expose the session tree, repeater
 * and data source.
 */
using System;
using System.Data;
using LantaVio;
using System.Web.UI;
using Expander;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Torbeto.Domain;
using Torbeto.Domain.Types;
using Torbeto.Repository.MsSql.Repositories;

public partial class Add_WrkTmPlan : AddPage, IExpandablePage
{
	protected void Page_Load(object sender, EventArgs e)
	{
        // Keyed by classification Id so ItemDataBound can look up a row's status description.
        // Duplicate Ids would make ToDictionary throw.
        dicAdtPrcStatusTypes = ClassificationRepository.GetAll(EnumCode.AdtPrcStatusType).ToDictionary(s => s.Id);

        // Including RoleId keeps a separate expanded-node tree in session for each role.
        treeSessionKey = "Tree WrkTmPlan" + RoleId;

        if (!IsPostBack)
        {
            // A fresh visit starts fully collapsed. Postbacks keep the expanded state and the SQL
            // already set.
            ExpandedNodes.RemoveAll();

            dtSrcWrkTmPlan.SetSql(SqlMain());
        }
	}
    protected void rptWrkTmPlan_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if ((e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item))
        {
            HtmlTableCell tdDescription = (HtmlTableCell) e.Item.FindControl("tdDescription");
            HtmlTableCell tdAuditField = (HtmlTableCell) e.Item.FindControl("tdAuditField");
            HtmlTableCell tdExcUser = (HtmlTableCell) e.Item.FindControl("tdExcUser");
            HtmlTableCell tdVrfUser = (HtmlTableCell) e.Item.FindControl("tdVrfUser");
            HtmlTableCell tdTrgDuration = (HtmlTableCell) e.Item.FindControl("tdTrgDuration");
            HtmlTableCell tdTrgDate = (HtmlTableCell) e.Item.FindControl("tdTrgDate");
            HtmlTableCell tdTrgDurationGroup = (HtmlTableCell) e.Item.FindControl("tdTrgDurationGroup");
            HtmlTableCell tdTrgDateGroup = (HtmlTableCell) e.Item.FindControl("tdTrgDateGroup");
            HtmlTableCell tdSumExcDuration = (HtmlTableCell) e.Item.FindControl("tdSumExcDuration");
            HtmlTableCell tdMaxExcDate = (HtmlTableCell) e.Item.FindControl("tdMaxExcDate");
            HtmlTableCell tdSumVrfDuration = (HtmlTableCell) e.Item.FindControl("tdSumVrfDuration");
            HtmlTableCell tdMaxVrfDate = (HtmlTableCell) e.Item.FindControl("tdMaxVrfDate");
            HtmlTableCell tdfcExcDuration = (HtmlTableCell) e.Item.FindControl("tdfcExcDuration");
            HtmlTableCell tdfcExcDate = (HtmlTableCell) e.Item.FindControl("tdfcExcDate");
            HtmlTableCell tdfcVrfDuration = (HtmlTableCell) e.Item.FindControl("tdfcVrfDuration");
            HtmlTableCell tdfcVrfDate = (HtmlTableCell) e.Item.FindControl("tdfcVrfDate");
            HtmlTableCell tdimgExecuted = (HtmlTableCell) e.Item.FindControl("tdimgExecuted");
            HtmlTableCell tdimgGroupExecuted = (HtmlTableCell) e.Item.FindControl("tdimgGroupExecuted");
            HtmlTableCell tdimgVerified = (HtmlTableCell) e.Item.FindControl("tdimgVerified");
            HtmlTableCell tdimgGroupVerified = (HtmlTableCell) e.Item.FindControl("tdimgGroupVerified");
            HiddenField hdnIsGroup = (HiddenField) e.Item.FindControl("hdnIsGroup");

            int? adtPrcStatusId = ((DataRowView)(e.Item.DataItem)).Row["AdtPrcStatusId"].ToInt();
            int? countAdtPrcStatusIsNull = ((DataRowView)(e.Item.DataItem)).Row["CountAdtPrcStatusIsNull"].ToInt();

            // && binds tighter than ||, so this reads (a group whose status-free subtree count is
            // 1) or (any row with a status). Such rows hide all duration, date and image cells and
            // show one wide executor cell.
            if (countAdtPrcStatusIsNull.HasValue && countAdtPrcStatusIsNull.Value == 1 && (hdnIsGroup.Value.ToUpper() == "TRUE") || adtPrcStatusId.HasValue)
            {
                tdfcExcDuration.Visible = tdfcExcDate.Visible = tdfcVrfDuration.Visible = tdfcVrfDate.Visible = tdTrgDate.Visible = tdTrgDuration.Visible = false;
                tdTrgDurationGroup.Visible = tdTrgDateGroup.Visible = tdSumExcDuration.Visible = tdSumVrfDuration.Visible = tdMaxExcDate.Visible = tdMaxVrfDate.Visible = false;
                tdVrfUser.Visible = false;
                tdAuditField.Visible = true;
                tdExcUser.Visible = true;
                if (adtPrcStatusId.HasValue)
                {
                    // Throws KeyNotFoundException if the status Id is missing from the
                    // AdtPrcStatusType classifications.
                    tdExcUser.InnerText = dicAdtPrcStatusTypes[adtPrcStatusId.Value].Description;
                }
                // Spans 10 columns to fill the width left by the hidden cells.
                tdExcUser.ColSpan = 10;
                tdimgVerified.Visible = tdimgExecuted.Visible = false;
                tdimgGroupVerified.Visible = tdimgGroupExecuted.Visible = false;
            }
            else if (hdnIsGroup.Value.ToUpper() == "TRUE")
            {
                // Group rows show summed durations, latest dates and group check images instead of
                // per-procedure values and users.
                tdDescription.ColSpan = 4;
                tdfcExcDuration.Visible = tdfcExcDate.Visible = tdfcVrfDuration.Visible = tdfcVrfDate.Visible = tdTrgDate.Visible = tdTrgDuration.Visible = false;
                tdTrgDurationGroup.Visible = tdTrgDateGroup.Visible = tdSumExcDuration.Visible = tdSumVrfDuration.Visible = tdMaxExcDate.Visible = tdMaxVrfDate.Visible = true;
                tdExcUser.Visible = tdVrfUser.Visible = tdAuditField.Visible = false;
                tdimgVerified.Visible = tdimgExecuted.Visible = false;
                tdimgGroupVerified.Visible = tdimgGroupExecuted.Visible = true;
            }
            else
            {
                // Leaf rows without a status show their users and audit field. The other cells
                // keep the visibility set in markup.
                tdExcUser.Visible = tdVrfUser.Visible = tdAuditField.Visible = true;
            }
        }

        if(e.Item.ItemType == ListItemType.Footer)
        {
            Cell fcTotalTrgDuration = e.Item.FindControl("fcTotalTrgDuration") as Cell;
            Cell fcTotalTrgDate = e.Item.FindControl("fcTotalTrgDate") as Cell;
            Cell fcTotalExcDuration = e.Item.FindControl("fcTotalExcDuration") as Cell;
            Cell fcTotalExcDate = e.Item.FindControl("fcTotalExcDate") as Cell;
            Cell fcTotalVrfDuration = e.Item.FindControl("fcTotalVrfDuration") as Cell;
            Cell fcTotalVrfDate = e.Item.FindControl("fcTotalVrfDate") as Cell;

            Image imgTotalExecuted = e.Item.FindControl("TotalExecuted") as Image;
            Image imgTotalVerified = e.Item.FindControl("TotalVerified") as Image;

            // Totals are filled only when all six footer cells are found. The image controls are
            // then used without a null check.
            if (fcTotalTrgDuration != null && fcTotalTrgDate != null && fcTotalExcDuration != null && fcTotalExcDate != null && fcTotalVrfDuration != null && fcTotalVrfDate != null)
            {
                DataTable T = DbServer.Main.GetDataTable(SQLFooter());
                DataRow R = T.Rows[0];

                fcTotalTrgDuration.Text = string.Format(fcTotalTrgDuration.FormatExpression, R["TotalTrgDuration"].ToString());
                // The as DateTime? cast turns DBNull into null, which string.Format writes as
                // empty text.
                fcTotalTrgDate.Text = string.Format(fcTotalTrgDate.FormatExpression, R["TotalTrgDate"] as DateTime?);
                fcTotalExcDuration.Text = string.Format(fcTotalExcDuration.FormatExpression, R["TotalExcDuration"].ToString());
                fcTotalExcDate.Text = string.Format(fcTotalExcDate.FormatExpression, R["TotalExcDate"] as DateTime?);
                fcTotalVrfDuration.Text = string.Format(fcTotalVrfDuration.FormatExpression, R["TotalVrfDuration"].ToString());
                fcTotalVrfDate.Text = string.Format(fcTotalVrfDate.FormatExpression, R["TotalVrfDate"] as DateTime?);

                // TotalExecuted is the minimum Executed over all procedures without a status. Only
                // when its text is "1" is CheckMark1 chosen.
                imgTotalExecuted.ImageUrl = (R["TotalExecuted"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png");
                imgTotalVerified.ImageUrl = (R["TotalVerified"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png");
            }
        }
    }
    public string SqlMain()
    {
        string whereExpanded = "";
        // When not all nodes are expanded, the recursive step is limited to children of expanded
        // ids. For example, IdList "3,7" gives " where T.ParentId in (3,7)". An empty list gives
        // "where 1 = 2", so only roots are returned.
        if (!ExpandedNodes.AllExpanded)
        {
            string l = ExpandedNodes.IdList;
            if (l != "")
                whereExpanded =
                    DomainHelpers.Arguments(" where T.ParentId in ({0})", l);
            else
                whereExpanded = " where 1 = 2";
        }
        // The filter goes into the anchor ({0}), so it limits only root procedures. Children of a
        // matching root are added regardless of their users.
        string whereSqlUser = RoleId != 1 ? "and (ExcUserId = suser_sname() or VrfUserId = suser_sname())" : "";

        // R walks AdtProcedures from roots down through allowed children, and distinct removes
        // repeated ids before the join. Each subquery aggregates over SubAdtProcedures(T1.Id) and
        // skips procedures that have a status. MinExecuted and MinVerified look only at non-group
        // rows. CountAdtPrcStatusIsNull feeds the status check in ItemDataBound. Rows come ordered
        // by Sort.
        return DomainHelpers.Arguments(@"
                    with R (Id, ParentId) as
                    (
	                    select Id, ParentId
	                    from AdtProcedures
                        where ParentId is null {0}

	                    union all
	                    select T.Id, T.ParentId
	                    from R
		                    join AdtProcedures T on T.ParentId = R.Id
                        {1}
                    )
                    select T1.Id, T1.ParentId, T1.RecursiveNumber, T1.[Group], T1.Description, T1.MtdReference, T5.FllName as ExcUser, T6.Fllname as VrfUser,
	                    T1.TrgDuration, T1.TrgDate, T1.ExcDuration, T1.ExcDate, T1.VrfDuration, T1.VrfDate, T1.Comment, T1.Sum, T1.Conclusion, Executed, Verified,
	                    T7.Description as AuditField, T3.DocCode + ' - ' + T3.Description as Document, T3.WebFrmFlName, T4.Description as Assertion, T1.AdtPrcStatusId,
	                    (
		                    select sum(T2.TrgDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as SumTrgDuration,
	                    (
		                    select max(T2.TrgDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as MaxTrgDate,
	                    (
		                    select min(T2.Executed)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
		                    and [Group] = 0
	                    ) as MinExecuted,
	                    (
		                    select sum(T2.ExcDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as SumExcDuration,
	                    (
		                    select max(T2.ExcDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as MaxExcDate,
	                    (
		                    select min(T2.Verified)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
		                    and [Group] = 0
	                    ) as MinVerified,
	                    (
		                    select sum(T2.VrfDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as SumVrfDuration,
	                    (
		                    select max(T2.VrfDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
	                    ) as MaxVrfDate,
                        (
		                    select count(*)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id and T2.AdtPrcStatusId is null
                            
	                    ) as CountAdtPrcStatusIsNull
                    from vwAllAdtProcedures T1
	                    join (select distinct Id, ParentId from R) T2 on T2.Id = T1.Id
	                    left outer join AdtFields as T7 on T1.AdtFieldId = T7.Id
	                    left outer join vwAllDocuments as T3 on T1.DocumentId = T3.Id
	                    left outer join Assertions as T4 on T1.AssertionId = T4.Id
	                    left outer join Users as T5 on T1.ExcUserId = T5.Id
	                    left outer join Users as T6 on T1.VrfUserId = T6.Id
                    order by T1.Sort", whereSqlUser, whereExpanded);

    }
    /// <summary>
    /// Gives one row of totals over every procedure without a status, whatever is expanded or
    /// filtered by user.
    /// </summary>
    private string SQLFooter()
    {
        return @"
                select -1 as Id, -1 as ParentId, '-1' as RecursiveNumber,1 as [Group],'' as Description, sum(TrgDuration) as TotalTrgDuration,
                    max(TrgDate) as TotalTrgDate, min(Executed) as TotalExecuted, sum(ExcDuration) as TotalExcDuration, max(ExcDate) as TotalExcDate,
                    min(Verified) as TotalVerified, sum(VrfDuration) as TotalVrfDuration, max(VrfDate) as TotalVrfDate
                from AdtProcedures where AdtPrcStatusId is null
            ";
    }

    #region Expandable page
    string treeSessionKey;
    /// <summary>
    /// Created on first read and kept in Session under treeSessionKey, which Page_Load sets before
    /// any read here.
    /// </summary>
    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree;
        }
    }
    public Repeater MainRepeater
    {
        get { return rptWrkTmPlan; }
    }
    public SqlDataSource MainDataSource
    {
        get { return dtSrcWrkTmPlan; }
    }
    #endregion
    /// <summary>
    /// Status classifications by Id, filled on every Page_Load and read in
    /// rptWrkTmPlan_ItemDataBound.
    /// </summary>
    private Dictionary<int, Classification> dicAdtPrcStatusTypes;
}
