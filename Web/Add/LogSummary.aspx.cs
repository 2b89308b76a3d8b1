/*
 * Shows Log entries filtered by user, date range and document, grouped on screen by document,
 * column and row. Filter controls drive read-only properties that both parse and normalise their
 * text. SQLDocuments turns those values into a where clause each request. During binding, the page
 * remembers the previous item's keys, and from them it decides which header rows and separators to
 * show. Pressing the filter rebinds the repeater and refreshes its update panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;
using System.Data;

public partial class LogSummary : AddPage
{
    /// <summary>
    /// These four fields hold the keys of the item bound just before, so each item can tell whether
    /// it starts a new group; the starting values make the first item show both headers.
    /// </summary>
    private int documentId = -1;
    private string columnId = "";
    private int rowId = -1;
    private string tableId = "";
    private Dictionary<string, LantaVio.IFilterControl> filterControls;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Hooked on every request so the filter's click event is still handled after a postback.
        filter.onFilterClick += new Filter.FilterClick(LogSummary_onFilterClick);
        // Must run before the SetSql calls below, because the filter properties read this
        // dictionary.
        this.filterControls = this.filter.FilterControls;
        if (!this.IsPostBack)
        {
            // Defaults the start date to today, in the current culture's short date format, only
            // on the first load.
            this.filterControls["dtFrom"].Value = String.Format("{0:d}", DateTime.Today);
        }
        dtSrcLogSummary.SetSql(SQLDocuments());
        dtSrcUsers.SetSql(SQLUsers());
        dtForms.SetSql(SQlForms());
        this.dtSrcLogSummary.Selected += new SqlDataSourceStatusEventHandler(dtSrcLogSummary_Selected);
    }

    void dtSrcLogSummary_Selected(object sender, SqlDataSourceStatusEventArgs e)
    {
        // With zero rows the repeater is hidden and the no-data table is shown instead.
        if (e.AffectedRows == 0)
        {
            this.noDataTable.Visible = true;
            this.rDocuments.Visible = false;
        }
        else
        {
            this.noDataTable.Visible = false;
            this.rDocuments.Visible = true;
        }
    }

    protected void rDocuments_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int docId = (int)(e.Item.DataItem as DataRowView).Row["Id"];
            string tbId = (string)(e.Item.DataItem as DataRowView).Row["TableId"];
            string colId = (string)(e.Item.DataItem as DataRowView).Row["ColumnId"];
            int rId = (int)(e.Item.DataItem as DataRowView).Row["RowId"];
            // A new document shows its header row.
            if (docId != this.documentId)
            {
                HtmlTableRow tr = (HtmlTableRow)e.Item.FindControl("trDocumentHeader");
                tr.Visible = true;
            }
            // A change of document, table or column shows a column header.
            if (docId != this.documentId || tbId != this.tableId || colId != this.columnId)
            {
                HtmlTableRow tr = (HtmlTableRow)e.Item.FindControl("trColumnHeader");
                tr.Visible = true;
            }
            if (docId != this.documentId || tbId != this.tableId || colId != this.columnId || rId != this.rowId)
            {
                // A separator goes before each new row group except the first one bound, while
                // rowId still holds -1.
                if (this.rowId != -1)
                {
                    HtmlTableRow tr = (HtmlTableRow)e.Item.FindControl("trRowSeperator");
                    tr.Visible = true;
                }
            }
            this.documentId = docId;
            this.tableId = tbId;
            this.columnId = colId;
            this.rowId = rId;
        }
    }

    void LogSummary_onFilterClick(Dictionary<string, LantaVio.IFilterControl> filterControls)
    {
        this.rDocuments.DataBind();
        this.upCommentsSummaries.Update();
    }

    public DateTime? DateFrom
    {
        get
        {
            DateTime date;
            // Reading this property rewrites the control: parsed text becomes the short date, and
            // unparsable text is cleared.
            if (DateTime.TryParse(this.filterControls["dtFrom"].Value, out date))
            {
                this.filterControls["dtFrom"].Value = String.Format("{0:d}", date);
                return date;
            }
            else
            {
                this.filterControls["dtFrom"].Value = "";
                return null;
            }
        }
    }

    public DateTime? DateTo
    {
        get
        {
            DateTime date;
            if (DateTime.TryParse(this.filterControls["dtTo"].Value, out date))
            {
                this.filterControls["dtTo"].Value = String.Format("{0:d}", date);
                // Pushed to 23:59:59 so the end day is included; an entered day becomes that day
                // at 23:59:59 for the <= comparison.
                return ((DateTime)date).AddHours(23).AddMinutes(59).AddSeconds(59);
            }
            else
            {
                this.filterControls["dtTo"].Value = "";
                return null;
            }
        }
    }

    public int? DocId
    {
        get
        {
            int docId;
            // The -1 option is the blank entry from SQlForms, so picking it means no document
            // filter.
            if (int.TryParse(this.filterControls["ddlForms"].Value, out docId) && docId != -1)
            {
                return docId;
            }
            else
            {
                return null;
            }
        }
    }

    public string UserId
    {
        // The blank option from SQLUsers has an empty value, so it yields null and no user filter.
        get { return string.IsNullOrEmpty(this.filterControls["ddlVrfUser"].Value) ? null : this.filterControls["ddlVrfUser"].Value; }
    }

    private string SQLDocuments()
    {
        string whereSQL = "";

        // Each condition starts with " and "; the DateFrom and DateTo getters run twice here, so
        // the control text is normalised twice.
        if (this.UserId != null)
            whereSQL += DomainHelpers.Arguments(" and T1.UserId = {0}", this.UserId.ToSql());

        if (this.DateFrom != null)
            whereSQL += DomainHelpers.Arguments(" and T1.DtTime >= {0}", this.DateFrom.ToSql());

        if (this.DateTo != null)
            whereSQL += DomainHelpers.Arguments(" and T1.DtTime <= {0}", this.DateTo.ToSql());

        if (this.DocId != null)
            whereSQL += DomainHelpers.Arguments(" and T1.DocumentId = {0}", this.DocId.ToSql());

        // Substring(5) removes the first " and ", so " and T1.UserId = x" becomes " where
        // T1.UserId = x"; with no filters no where clause is added.
        if (whereSQL != "")
            whereSQL = " where " + whereSQL.Substring(5);

        // The join with vwAvlUsrDocuments keeps only documents present in that view. The order by
        // groups rows by document sort, column and row, which the header logic in
        // rDocuments_ItemDataBound compares item to item.
        return DomainHelpers.Arguments(@"
                select T2.Id, T2.DocCode + ' - ' + T2.Description Description, T2.WebFrmFlName, T1.TableId, T1.ColumnId, T1.RowId,
                    T1.DtTime, T1.Value, T4.FllName
                from Log T1
                    join vwAllDocuments T2 on T2.Id = T1.DocumentId
                    join vwAvlUsrDocuments T3 on T3.DocumentId = T1.DocumentId
                    join Users T4 on T4.Id = T1.UserId
                {0}
                order by T2.Sort, T1.ColumnId, T1.RowId, T1.DtTime
            ", whereSQL);
    }

    private string SQLUsers()
    {
        // The empty first row gives the user list a blank choice meaning all users.
        return @"
                select '' value, '' text

                union all

                select Id, FllName
                from Users
                order by value
            ";
    }

    private string SQlForms()
    {
        // The -1 row with an empty text is the blank document choice that DocId turns into null.
        return @"
                select *
                from
                    (
				        select T1.Id value, DocCode + ' - ' + Description text, Sort
				        from vwAllDocuments T1
					         join vwAvlUsrDocuments T3 on T3.DocumentId = T1.Id
				        union all
				        select -1 value, '' text, '0' Sort
                    ) T1
                order by T1.Sort
            ";
    }
}
