/*
 * Shows an internal audit plan as an expandable tree of procedures in a repeater, filterable by
 * procedure group, executor and verifier. Filter values live in session in an IntAdtPlanFilterData
 * object, and expanded nodes live in a session Tree. Page_Load and the filter handler copy the
 * filter controls into that object and rebuild the main query through SqlMain, which adds the role
 * restriction and the expanded-node condition. While binding, rptIntAdtPlan_ItemDataBound resolves
 * user names, sets edit rights by role, picks which row panels show and fills the footer totals.
 */
using Torbeto.Domain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torbeto.Service;
using Expander;
using Torbeto.Domain.Types;
using Torbeto.Repository.MsSql.Repositories;
using LantaVio;
using System.Data;

public partial class IntAdtPlan : AddPage, IExpandablePage
{

    /// <summary>
    /// Holds the three filter values as strings. The literal "null" marks a filter that is not set,
    /// and SqlMain compares against that text rather than against a null reference.
    /// </summary>
    public class IntAdtPlanFilterData
    {
        public string AdtProcedure = "null";
        public string ExcUser = "null";
        public string VrfUser = "null";
    }

    private SelectService selectSrv;
    private List<SelectRow> users;
    private string treeSessionKey;
    private Dictionary<string, IFilterControl> filterControls;
    /// <summary>
    /// Maps a status Id to its classification, so a procedure that has a status can show that
    /// status's description.
    /// </summary>
    private Dictionary<int, Classification> dicAdtPrcStatusTypes;

    protected void Page_Load(object sender, EventArgs e)
    {


        // Loaded on every request, postbacks included, because ItemDataBound looks statuses up
        // here whenever the repeater binds.
        dicAdtPrcStatusTypes = ClassificationRepository
            .GetAll(EnumCode.AdtPrcStatusType)
            .ToDictionary(s => s.Id);

        // The handler is attached on every request because event subscriptions are not kept
        // between requests.
        filter.onFilterClick += IntAdtPlan_onFilterClick;
        filterControls = filter.FilterControls;
        // This must be set before ExpandedNodes is read, because that property uses it as its
        // session key.
        treeSessionKey = "Tree IntAdtPlan";

        // Outside role 1 the executor and verifier filter rows are hidden, and the procedure row
        // takes the last-cell classes in their place.
        if (base.RoleId != 1)
        {
            (Helpers.findControl("excUseRow", filter)).Visible = false;
            (Helpers.findControl("vrfUseRow", filter)).Visible = false;

            HtmlTableRow rowFilterAdtProcedures = (HtmlTableRow)Helpers.findControl("adtProcedureRow", filter);

            rowFilterAdtProcedures.Cells[0].Attributes["class"] = "label lastCell";
            rowFilterAdtProcedures.Cells[1].Attributes["class"] = "input lastCell";
        }

        if (!IsPostBack)
        {
            try
            {
                // A first visit collapses the tree by clearing the stored expanded nodes, then
                // copies the current filter controls into session.
                ExpandedNodes.RemoveAll();
                IntAdtPlanFilter.AdtProcedure = (filterControls["ddlAdtProcedures"].IsEmpty) ? "null" : filterControls["ddlAdtProcedures"].Value;
                IntAdtPlanFilter.ExcUser = (filterControls["ddlExcUser"].IsEmpty) ? "null" : filterControls["ddlExcUser"].Value;
                IntAdtPlanFilter.VrfUser = (filterControls["ddlVrfUser"].IsEmpty) ? "null" : filterControls["ddlVrfUser"].Value;
                dtSrcIntAdtPlan.SetSql(SqlMain());
            }
            catch
            {
                dtSrcIntAdtPlan.SetSql(SqlMain());
            }

            dtSrcAdtProcedures.SetSql(SQLAdtProcedures());
            dtSrcUsers.SetSql(SQLUsers());

            updAdtProcedures.Update();
        }

    }

    /// <summary>
    /// Runs when the filter is applied: it stores the new values and rebuilds the query. Unlike a
    /// first load, it keeps the expanded nodes.
    /// </summary>
    void IntAdtPlan_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        IntAdtPlanFilter.AdtProcedure = (filterControls["ddlAdtProcedures"].IsEmpty) ? "null" : filterControls["ddlAdtProcedures"].Value;
        IntAdtPlanFilter.ExcUser = (filterControls["ddlExcUser"].IsEmpty) ? "null" : filterControls["ddlExcUser"].Value;
        IntAdtPlanFilter.VrfUser = (filterControls["ddlVrfUser"].IsEmpty) ? "null" : filterControls["ddlVrfUser"].Value;
        dtSrcIntAdtPlan.SetSql(SqlMain());
        updAdtProcedures.Update();
    }

    protected void rptIntAdtPlan_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Header)
        {
            // Users are loaded once per binding, at the header, and reused by every data row,
            // which relies on the header binding before the items.
            selectSrv = new SelectService();
            users = selectSrv.getList("users");
        }

        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            string recursiveNumber = (e.Item.DataItem as DataRowView).Row["RecursiveNumber"].ToString();
            bool group = bool.Parse((e.Item.DataItem as DataRowView).Row["Group"].ToString());
            Cell fcVrfUserId = (Cell)e.Item.FindControl("fcVrfUserId");
            Cell fcExcUserId = (Cell)e.Item.FindControl("fcExcUserId");
            (fcVrfUserId).Text = SelectRowSelector.getSelectedRowText(users, fcVrfUserId.Value);
            (fcExcUserId).Text = SelectRowSelector.getSelectedRowText(users, fcExcUserId.Value);

            int? adtPrcStatus = ((DataRowView)e.Item.DataItem).Row["AdtPrcStatusId"].ToInt();
            int? numPrcsWithoutStatus = ((DataRowView)e.Item.DataItem).Row["CountAdtPrcStatusIsNull"].ToInt();

            // A group row shows the summary body when more than one of its procedures lacks a
            // status, and the summary-empty panel when exactly one does. A count of 0 or null
            // shows neither. A leaf row shows the body when it has no status and the empty panel
            // when it has one. For example, a group with count 3 shows only the summary body.
            e.Item.FindControl("adtProcedureSumBody").Visible = group && numPrcsWithoutStatus.HasValue && numPrcsWithoutStatus.Value > 1;
            e.Item.FindControl("adtProcedureBody").Visible = !group && !adtPrcStatus.HasValue;

            e.Item.FindControl("adtProcedureSumEmpty").Visible = group && numPrcsWithoutStatus.HasValue && numPrcsWithoutStatus.Value == 1;
            Control adtProcedureBodyEmpty = e.Item.FindControl("adtProcedureBodyEmpty");
            adtProcedureBodyEmpty.Visible = !group && adtPrcStatus.HasValue;

            // Only role 1 can edit the executor and verifier cells; other roles get plain text
            // styling.
            if (base.RoleId == 1)
            {
                (fcExcUserId.Parent as HtmlTableCell).Attributes["class"] =
                    (fcVrfUserId.Parent as HtmlTableCell).Attributes["class"] = "tableEditableText";
                fcVrfUserId.Editable = fcExcUserId.Editable = true;
            }
            else
            {
                (fcExcUserId.Parent as HtmlTableCell).Attributes["class"] = "tableText";
                (fcVrfUserId.Parent as HtmlTableCell).Attributes["class"] = "tableText";
                fcVrfUserId.Editable = fcExcUserId.Editable = false;
            }

            #region Adt Procedure Status

            // Puts the status description into the empty panel. A status Id missing from
            // dicAdtPrcStatusTypes makes this lookup throw.
            if (adtProcedureBodyEmpty.Visible && adtPrcStatus.HasValue)
            {
                HtmlTableCell adtPrcStatusMessage = adtProcedureBodyEmpty.FindControl("adtPrcStatusMessage") as HtmlTableCell;
                adtPrcStatusMessage.InnerText = dicAdtPrcStatusTypes[adtPrcStatus.Value].Description;
            }

            #endregion
        }


        if (e.Item.ItemType == ListItemType.Footer)
        {



            Cell fcTotalTrgDuration = e.Item.FindControl("fcTotalTrgDuration") as Cell;
            Cell fcTotalTrgDate = e.Item.FindControl("fcTotalTrgDate") as Cell;
            Cell fcTotalExcDuration = e.Item.FindControl("fcTotalExcDuration") as Cell;
            Cell fcTotalExcDate = e.Item.FindControl("fcTotalExcDate") as Cell;
            Cell fcTotalVrfDuration = e.Item.FindControl("fcTotalVrfDuration") as Cell;
            Cell fcTotalVrfDate = e.Item.FindControl("fcTotalVrfDate") as Cell;
            Image totalExecuted = e.Item.FindControl("TotalExecuted") as Image;
            Image totalVerified = e.Item.FindControl("TotalVerified") as Image;


            // Totals come from a separate query rather than from the bound rows. They therefore
            // cover every procedure without a status, whatever the filters or collapsed nodes.
            if (fcTotalTrgDuration != null && fcTotalTrgDate != null &&
                fcTotalExcDuration != null && fcTotalExcDate != null &&
                fcTotalVrfDuration != null && fcTotalVrfDate != null)
            {
                DataTable dt = DbServer.Main.GetDataTable(SQLFooter());
                // An aggregate query without grouping returns exactly one row, so Rows[0] exists
                // even when no procedure matches. In that case the sums and dates are null.
                DataRow dr = dt.Rows[0];

                fcTotalTrgDuration.Text = string.Format(fcTotalTrgDuration.FormatExpression, dr["TotalTrgDuration"]);
                fcTotalTrgDate.Text = string.Format(fcTotalTrgDate.FormatExpression, dr["TotalTrgDate"] as DateTime?);
                fcTotalExcDuration.Text = string.Format(fcTotalExcDuration.FormatExpression, dr["TotalExcDuration"]);
                fcTotalExcDate.Text = string.Format(fcTotalExcDate.FormatExpression, dr["TotalExcDate"] as DateTime?);
                fcTotalVrfDuration.Text = string.Format(fcTotalVrfDuration.FormatExpression, dr["TotalVrfDuration"]);
                fcTotalVrfDate.Text = string.Format(fcTotalVrfDate.FormatExpression, dr["TotalVrfDate"] as DateTime?);
                // A check mark shows only when the aggregated value is 1, meaning the minimum over
                // all counted procedures equals 1.
                totalExecuted.ImageUrl = dr["TotalExecuted"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png";
                totalVerified.ImageUrl = dr["TotalVerified"].ToString() == "1" ? "~/Images/CheckMark1.png" : "~/Images/CheckMark0.png";
            }

        }

    }

    /// <summary>
    /// Keyed by the page type's full name, so the filter persists across requests in the same
    /// session. A missing entry, or one of the wrong type, is replaced by a fresh object whose
    /// fields are all "null".
    /// </summary>
    private IntAdtPlanFilterData IntAdtPlanFilter
    {
        get
        {
            if (Session[GetType().FullName] == null ||
                !(Session[GetType().FullName] is IntAdtPlanFilterData))
            {
                Session[GetType().FullName] = new IntAdtPlanFilterData();
            }

            return Session[GetType().FullName] as IntAdtPlanFilterData;
        }
    }

    private string SQLFooter()
    {
        // Only procedures with a null AdtPrcStatusId are counted. Durations are summed, dates take
        // their latest value, and the executed and verified flags take their minimum.
        return
            @"
                select -1 as Id, -1 as ParentId, '-1' as RecursiveNumber,1 as [Group],'' as Description, sum(TrgDuration) as TotalTrgDuration,
                    max(TrgDate) as TotalTrgDate, min(Executed) as TotalExecuted, sum(ExcDuration) as TotalExcDuration, max(ExcDate) as TotalExcDate,
                    min(Verified) as TotalVerified, sum(VrfDuration) as TotalVrfDuration, max(VrfDate) as TotalVrfDate
                from AdtProcedures where AdtPrcStatusId is null
            ";
    }

    private string SQLAdtProcedures()
    {
        // A blank first row with an empty Sort gives the drop-down an empty choice ahead of the
        // groups. Descriptions over 60 characters are cut to 60 and suffixed with '...'; a
        // 75-character description, for example, shows its first 60 plus '...'.
        return
            @"
                select '' value, '' text, '' Sort

                union all

                select convert(varchar(max), Id), RecursiveNumber + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from vwAllAdtProcedures
                where [Group] = 1
                order by Sort
            ";
    }

    private string SQLUsers()
    {
        // Puts a blank choice ahead of the user list, with all rows ordered by value.
        return
        @"
            select '' value, '' text

            union all

            select Id, FllName
            from Users
            order by value
            ";
    }

    /// <summary>
    /// Doubles every single quote so the value can be placed inside a quoted SQL string literal. A
    /// null input returns null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }


    #region Filter
    public string SqlMain()
    {
        string ParamAdtProcedure = IntAdtPlanFilter.AdtProcedure;
        // A stored procedure filter is kept only if it parses as an integer. For example, "42"
        // stays "42", while "4a" becomes "null" and drops the filter.
        if (ParamAdtProcedure != "null")
        {
            int adtProcedureId;
            ParamAdtProcedure = int.TryParse(ParamAdtProcedure, NumberStyles.Integer, CultureInfo.InvariantCulture, out adtProcedureId)
                ? adtProcedureId.ToString(CultureInfo.InvariantCulture)
                : "null";
        }
        string ParamExcUser = IntAdtPlanFilter.ExcUser;
        string ParamVrfUser = IntAdtPlanFilter.VrfUser;

        string ParamFilter = "";

        // Outside role 1 the stored user filters are ignored, and rows are limited to those where
        // the current SQL login is the executor or the verifier.
        if (base.RoleId != 1)
        {
            ParamFilter = "and (ExcUserId = suser_sname() or VrfUserId = suser_sname())";
        }
        else
        {
            // For role 1 these three branches cover each combination of executor and verifier
            // being set. When both are "null", no user condition is added.
            if (ParamExcUser != "null" && ParamVrfUser != "null")
            {
                ParamFilter = string.Format("and T1.ExcUserId = '{0}' and T1.VrfUserId = '{1}'", EscapeSql(ParamExcUser), EscapeSql(ParamVrfUser));
            }

            if (ParamExcUser != "null" && ParamVrfUser == "null")
            {
                ParamFilter = string.Format("and T1.ExcUserId = '{0}'", EscapeSql(ParamExcUser));
            }

            if (ParamExcUser == "null" && ParamVrfUser != "null")
            {
                ParamFilter = string.Format("and T1.VrfUserId = '{0}'", EscapeSql(ParamVrfUser));
            }


        }


        string ParamExpanded = "";
        // When every node is expanded, no condition is added. Otherwise only children of expanded
        // nodes are returned: IdList "3,7" gives ParentId in (3,7), and an empty list gives 1=2,
        // which matches no rows.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList = ExpandedNodes.IdList;
            if (idList != "")
            {
                ParamExpanded = DomainHelpers.Arguments("where /*T1.ParentId is null or*/ T1.ParentId in ({0})", idList);
            }
            else
            {
                ParamExpanded = "where /*T1.ParentId is null*/1=2";
            }
        }


        // The procedure, user and expansion fragments are passed to AdtPlanData.SQLMain to build
        // the final query text.
        return AdtPlanData.SQLMain(ParamAdtProcedure, ParamFilter, ParamExpanded);

    }

    #endregion


    #region IExpandablePage Members

    /// <summary>
    /// Created on first access and kept in session under treeSessionKey, so the expanded nodes
    /// survive postbacks.
    /// </summary>
    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
            {
                Session[treeSessionKey] = new Tree();
            }
            return Session[treeSessionKey] as Tree;
        }
    }

    /// <summary>
    /// Together with MainDataSource, this exposes the repeater and its data source through
    /// IExpandablePage.
    /// </summary>
    public Repeater MainRepeater
    {
        get
        {
            return rptIntAdtPlan;
        }
    }

    public SqlDataSource MainDataSource
    {
        get
        {
            return dtSrcIntAdtPlan;
        }
    }

    #endregion

}
