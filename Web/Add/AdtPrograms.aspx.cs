/*
 * Shows the audit procedures of one field as an expandable tree in a repeater, where group rows
 * show aggregates of their subtree and the footer shows totals for the whole field. Page_Load sets
 * the per-document session key before anything reads ExpandedNodes, then on a first load clears
 * the expanded set and gives the data source the query from SqlMain. SqlMain turns the expanded
 * ids kept in the session tree into a filter on the recursive query, so only children of expanded
 * nodes come back. During binding, ItemDataBound switches each row between the procedure layout
 * and the group layout, and the footer runs its own totals query. The tree, repeater and data
 * source are exposed through IExpandablePage.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Torbeto.Domain;
using Torbeto.Service;
using Torbeto.Domain.Types;
using ASP;
using log4net;
using LantaVio;
using Expander;
using System.Web.Profile;
using System.Linq;

public partial class AdtPrograms : AddPage, IExpandablePage
{
    #region Constants and Fields

    /// <summary>
    /// Holds the session key for the expanded-node tree. It is set at the start of Page_Load and
    /// must be set before ExpandedNodes is read, because that property looks the tree up under this
    /// key.
    /// </summary>
    private string treeSessionKey;
    
	#endregion

	#region Properties

    /// <summary>
    /// Gives null when AdtFieldId is absent from the query string. An empty or non-numeric value
    /// makes int.Parse throw, so a bad value fails the page rather than turning into a default.
    /// </summary>
    public int? AdtField
    {
        get
        {
            if (Request.QueryString["AdtFieldId"] != null)
            {
                // The parsed value goes into SqlMain and SQLFooter as the field filter, so every
                // query on the page is limited to this one field.
                return int.Parse(Request.QueryString["AdtFieldId"]);
            }

            return null;
        }
    }

	#endregion

	#region Methods

	protected void Page_Load(object sender, EventArgs e)
    {
        // The session key for the tree includes DocumentId, so each document keeps its own
        // expanded-node state.
        treeSessionKey = "Tree AdtPrograms" + Request["DocumentId"];

        // On a postback the query is not rebuilt here, and the expanded set in the session is left
        // as it was.
        if (!IsPostBack)
        {
            // A fresh load collapses every node before the first query is built from the expanded
            // set.
            ExpandedNodes.RemoveAll();

            // SqlMain runs after RemoveAll, so the first query is built from the cleared expanded
            // set and not from state left by an earlier visit.
            dtSrcAdtProcedures.SetSql(SqlMain());
        }
    }

    protected void rptAdtProceduresDocument_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Header, footer and separator items skip this block. Only data rows choose between the
        // group layout and the procedure layout.
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            // The direct casts need each named control to be a server-side table cell in the item
            // template. A control of another type throws InvalidCastException, and a missing one
            // gives null, which fails when it is assigned below.
            var tdDescription = (HtmlTableCell)e.Item.FindControl("tdDescription");
            var hplDocument = (HtmlTableCell)e.Item.FindControl("tdhplDocument");
            var tdAssertion = (HtmlTableCell)e.Item.FindControl("tdAssertion");
            var tdExcUser = (HtmlTableCell)e.Item.FindControl("tdExcUser");
            var tdVrfUser = (HtmlTableCell)e.Item.FindControl("tdVrfUser");
            var tdEmpty = (HtmlTableCell)e.Item.FindControl("tdEmpty");
            var tdfcComment = (HtmlTableCell)e.Item.FindControl("tdfcComment");
            var tdfcSum = (HtmlTableCell)e.Item.FindControl("tdfcSum");
            var tdfcConclusion = (HtmlTableCell)e.Item.FindControl("tdfcConclusion");

            var tdTrgDuration = (HtmlTableCell)e.Item.FindControl("tdTrgDuration");
            var tdTrgDate = (HtmlTableCell)e.Item.FindControl("tdTrgDate");
            var tdTrgDurationGroup = (HtmlTableCell)e.Item.FindControl("tdTrgDurationGroup");
            var tdTrgDateGroup = (HtmlTableCell)e.Item.FindControl("tdTrgDateGroup");

            var tdSumExcDuration = (HtmlTableCell)e.Item.FindControl("tdSumExcDuration");
            var tdMaxExcDate = (HtmlTableCell)e.Item.FindControl("tdMaxExcDate");
            var tdSumVrfDuration = (HtmlTableCell)e.Item.FindControl("tdSumVrfDuration");
            var tdMaxVrfDate = (HtmlTableCell)e.Item.FindControl("tdMaxVrfDate");

            var tdfcExcDuration = (HtmlTableCell)e.Item.FindControl("tdfcExcDuration");
            var tdfcExcDate = (HtmlTableCell)e.Item.FindControl("tdfcExcDate");
            var tdfcVrfDuration = (HtmlTableCell)e.Item.FindControl("tdfcVrfDuration");
            var tdfcVrfDate = (HtmlTableCell)e.Item.FindControl("tdfcVrfDate");

            var tdimgExecuted = (HtmlTableCell)e.Item.FindControl("tdimgExecuted");
            var tdimgGroupExecuted = (HtmlTableCell)e.Item.FindControl("tdimgGroupExecuted");
            var tdimgVerified = (HtmlTableCell)e.Item.FindControl("tdimgVerified");
            var tdimgGroupVerified = (HtmlTableCell)e.Item.FindControl("tdimgGroupVerified");

            var hdnIsGroup = (HiddenField)e.Item.FindControl("hdnIsGroup");

            // A group row drops the per-procedure cells, shows the aggregate cells, and spans its
            // description over 5 columns. The visible cell count must stay equal to that of a
            // plain row.
            if (hdnIsGroup.Value.ToUpper() == "TRUE")
            {
                tdDescription.ColSpan = 5;
                // These are the cells that hold values for a single procedure. A group has none of
                // these values of its own, so they are hidden.
                tdfcExcDuration.Visible = tdfcExcDate.Visible = tdfcVrfDuration.Visible = tdfcVrfDate.Visible = tdfcComment.Visible =
                tdfcConclusion.Visible = tdfcSum.Visible = hplDocument.Visible = tdTrgDate.Visible = tdTrgDuration.Visible =
                tdAssertion.Visible = tdExcUser.Visible = tdVrfUser.Visible = false;

                // These cells show the sums and latest dates from SqlMain's subqueries, computed
                // over the subtree of the group.
                tdTrgDurationGroup.Visible = tdTrgDateGroup.Visible = tdEmpty.Visible = tdSumExcDuration.Visible = tdSumVrfDuration.Visible =
                tdMaxExcDate.Visible = tdMaxVrfDate.Visible = true;  
                
                // The check-mark pair is switched in the same way. The group images show the
                // minimum flags of the subtree instead of the row's own flags.
                tdimgVerified.Visible = tdimgExecuted.Visible = false;
                tdimgGroupVerified.Visible = tdimgGroupExecuted.Visible = true;
            }
            else
            {
                // A procedure row only hides the filler cell. Its group-only cells keep whatever
                // visibility the template gives them.
                tdEmpty.Visible = false;
            }
        }

        if (e.Item.ItemType == ListItemType.Footer)
        {
            // The as casts give null for a missing control or one of another type. This is what
            // the null check below relies on.
            var fcTotalTrgDuration = e.Item.FindControl("fcTotalTrgDuration") as Cell;
            var fcTotalTrgDate = e.Item.FindControl("fcTotalTrgDate") as Cell;
            var fcTotalExcDuration = e.Item.FindControl("fcTotalExcDuration") as Cell;
            var fcTotalExcDate = e.Item.FindControl("fcTotalExcDate") as Cell;
            var fcTotalVrfDuration = e.Item.FindControl("fcTotalVrfDuration") as Cell;
            var fcTotalVrfDate = e.Item.FindControl("fcTotalVrfDate") as Cell;
            // The two images are not part of the null check below, so the footer template must
            // contain them whenever the six total cells exist.
            var TotalExecuted = e.Item.FindControl("TotalExecuted") as Image;
            var TotalVerified = e.Item.FindControl("TotalVerified") as Image;
            
            // The footer total query runs only when every total cell is in the footer template.
            if (fcTotalTrgDuration != null && fcTotalTrgDate != null && fcTotalExcDuration != null && fcTotalExcDate != null 
                && fcTotalVrfDuration != null && fcTotalVrfDate != null)
            {
                // The totals query runs once each time the footer binds, separately from the tree
                // query. This makes the totals ignore which nodes are collapsed.
                var FooterDataRow = DbServer.Main.GetDataRow(SQLFooter());

                // A NULL sum, as with a field that has no procedures, becomes an empty string
                // through ToString before formatting.
                fcTotalTrgDuration.Text = String.Format(fcTotalTrgDuration.FormatExpression, FooterDataRow["TotalTrgDuration"].ToString());
                // A DBNull date becomes a null DateTime?, which String.Format renders as empty.
                fcTotalTrgDate.Text = String.Format(fcTotalTrgDate.FormatExpression, FooterDataRow["TotalTrgDate"] as DateTime?);
                fcTotalExcDuration.Text = String.Format(fcTotalExcDuration.FormatExpression, FooterDataRow["TotalExcDuration"].ToString());
                fcTotalExcDate.Text = String.Format(fcTotalExcDate.FormatExpression, FooterDataRow["TotalExcDate"] as DateTime?);
                fcTotalVrfDuration.Text = String.Format(fcTotalVrfDuration.FormatExpression, FooterDataRow["TotalVrfDuration"].ToString());
                fcTotalVrfDate.Text = String.Format(fcTotalVrfDate.FormatExpression, FooterDataRow["TotalVrfDate"] as DateTime?);
                // The minimum of Executed is 1 only when every procedure has it set, so the check
                // mark shows only when all are done.
                TotalExecuted.ImageUrl = FooterDataRow["TotalExecuted"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png";
                // Example: leaf Verified values 1, 0 and 1 give a minimum of 0, so the empty mark
                // is shown. If no leaf exists, the minimum is NULL, ToString gives "", and the
                // empty mark is shown as well.
                TotalVerified.ImageUrl = FooterDataRow["TotalVerified"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png";
            }
        }
    }

    /// <summary>
    /// Totals cover every procedure of the field, whatever the expanded state. Durations are
    /// summed, dates take the latest value, and flags take the minimum over the procedures, groups
    /// left out.
    /// </summary>
    private string SQLFooter()
    {
        // The Id, ParentId, RecursiveNumber, Group and Description columns are constants. Only the
        // Total columns are read when the footer binds.
        return String.Format(@"
                    select -1 as Id, -1 as ParentId, '-1' as RecursiveNumber,1 as [Group],'' as Description, sum(TrgDuration) as TotalTrgDuration,
                        max(TrgDate) as TotalTrgDate, min(case when [Group] = 0 then Executed end) as TotalExecuted, sum(ExcDuration) as TotalExcDuration, max(ExcDate) as TotalExcDate,
                        min(case when [Group] = 0 then Verified end) as TotalVerified, sum(VrfDuration) as TotalVrfDuration, max(VrfDate) as TotalVrfDate
                    from AdtProcedures
                    where AdtFieldId = {0}
                ", AdtField);
    }

    /// <summary>
    /// The result is one SQL string. AdtField fills {0} in the R anchor and in every aggregate
    /// subquery, and the expanded-node filter fills {1} in the recursive member of Procedures.
    /// </summary>
    public string SqlMain()
    {
        // When all nodes are expanded, no filter is added and the whole tree is returned.
        var where = "";

        // When not every node is expanded, the filter goes on the recursive step. Roots are always
        // returned, but a child is followed only when its parent's id is in the expanded list.
        if (!ExpandedNodes.AllExpanded)
        {
            // IdList is placed as written inside the in (...) clause. This means it must already
            // be SQL list text.
            string idList = ExpandedNodes.IdList;

            // An empty list gives the always-false condition 1 = 2. The recursive member then adds
            // nothing, so after a fresh load only the root rows (ParentId null) that lie on this
            // field's ancestry are shown.
            if (idList != "")
            {
                where = DomainHelpers.Arguments(" where T1.ParentId in ({0})", new object[] { idList });
            }
            else
            {
                where = " where 1 = 2";
            }
        }
        
        // Procedures builds the tree from the roots. RecursiveNumber gives a dotted number such as
        // 2.10. Sort pads each level to 3 digits, such as 002.010, so string order matches numeric
        // order up to No 999. R gathers this field's procedures and all their ancestors, so the
        // join keeps the parent groups. Group aggregates run over SubAdtProcedures. MinExecuted
        // and MinVerified consider only non-group rows.
        return DomainHelpers.Arguments(@"
               with Procedures
                    (
	                    Id, ParentId, RecursiveNumber, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId, TrgDuration, TrgDate,
	                    ExcUserId, ExcDuration, ExcDate, Executed, VrfUserId, VrfDuration, VrfDate, Verified, Comment,	Sum, Conclusion, Level, Sort
                    )
                    as
                    (
	                    select Id, ParentId, convert(varchar (max), No) as RecursiveNumber, No, [Group], Description, AdtFieldId, MtdReference, DocumentId,
		                    AssertionId, TrgDuration, TrgDate, ExcUserId, ExcDuration, ExcDate, Executed, VrfUserId, VrfDuration, VrfDate, Verified, Comment,
		                    Sum, Conclusion, 0 as Level,
		                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                    from AdtProcedures
	                    where ParentId is null

	                    union all

	                    select T1.Id, T1.ParentId, T2.RecursiveNumber + '.' + convert(varchar (max), T1.No), T1.No, T1.[Group], T1.Description, T1.AdtFieldId,
		                    T1.MtdReference, T1.DocumentId, T1.AssertionId, T1.TrgDuration,	T1.TrgDate,  T1.ExcUserId, T1.ExcDuration, T1.ExcDate, T1.Executed,
		                    T1.VrfUserId, T1.VrfDuration, T1.VrfDate, T1.Verified, T1.Comment, T1.Sum, T1.Conclusion, T2.Level + 1,
		                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from AdtProcedures as T1
		                    inner join Procedures as T2 on T2.Id = T1.ParentId
                        {1}
                    )
                    ,R (Id, ParentId) as
                    (
	                    select Id, ParentId
	                    from AdtProcedures
	                    where AdtFieldId = {0}

	                    union all
	                    select T.Id, T.ParentId
	                    from R
		                    join AdtProcedures T on T.Id = R.ParentId
                        
                    )
                    select T1.Id, T1.ParentId, T1.RecursiveNumber, T1.[Group], T1.Description, T1.MtdReference, T5.FllName as ExcUser, T6.Fllname as VrfUser,
	                    T1.TrgDuration, T1.TrgDate, T1.ExcDuration, T1.ExcDate, T1.VrfDuration, T1.VrfDate, T1.Comment, T1.Sum, T1.Conclusion, Executed, Verified,
	                    T7.Description as AuditField, T3.DocCode + ' - ' + T3.Description as Document, T3.WebFrmFlName, T4.Description as Assertion,
	                    (
		                    select sum(T2.TrgDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as SumTrgDuration,
	                    (
		                    select max(T2.TrgDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as MaxTrgDate,
	                    (
		                    select min(T2.Executed)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
			                    and [Group] = 0
	                    ) as MinExecuted,
	                    (
		                    select sum(T2.ExcDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as SumExcDuration,
	                    (
		                    select max(T2.ExcDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as MaxExcDate,
	                    (
		                    select min(T2.Verified)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and [Group] = 0
			                    and T2.AdtFieldId = {0}
	                    ) as MinVerified,
	                    (
		                    select sum(T2.VrfDuration)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as SumVrfDuration,
	                    (
		                    select max(T2.VrfDate)
		                    from SubAdtProcedures(T1.Id) T, AdtProcedures T2
		                    where T.Id = T2.Id
			                    and T2.AdtFieldId = {0}
	                    ) as MaxVrfDate
                    from Procedures T1
	                    join (select distinct Id, ParentId from R) T2 on T2.Id = T1.Id
	                    left outer join AdtFields as T7 on T1.AdtFieldId = T7.Id
	                    left outer join vwAllDocuments as T3 on T1.DocumentId = T3.Id
	                    left outer join Assertions as T4 on T1.AssertionId = T4.Id
	                    left outer join Users as T5 on T1.ExcUserId = T5.Id
	                    left outer join Users as T6 on T1.VrfUserId = T6.Id
                    order by T1.Sort
            ", new object[] { AdtField, where });
    }

    #endregion

    #region IExpandablePage Members

    /// <summary>
    /// Each document has its own tree, because the key includes DocumentId. Expanding nodes for one
    /// document does not change the tree shown for another.
    /// </summary>
    public Tree ExpandedNodes
    {
        get
        {
            // The tree is created the first time it is read in a session and reused after that.
            if (Session[treeSessionKey] == null)
            {
                // Storing the new Tree in the session before returning it means later reads in the
                // same session get the same instance. The RemoveAll in Page_Load therefore clears
                // the state that persists.
                Session[treeSessionKey] = new Tree();
            }

            // The as cast returns null if something other than a Tree is stored under this key.
            return (Session[treeSessionKey]) as Tree;
        }
    }

    /// <summary>
    /// This exposes the repeater that shows the tree rows, so code using the IExpandablePage
    /// interface can reach it.
    /// </summary>
    public Repeater MainRepeater
    {
        get
        {
            return rptAdtProceduresDocument;
        }
    }

    /// <summary>
    /// This exposes the same data source that Page_Load gives SqlMain's query, so a rebind after a
    /// node change can replace that query.
    /// </summary>
    public SqlDataSource MainDataSource
    {
        get { return dtSrcAdtProcedures; }
    }

    #endregion
}
