/*
 * Lists document comments filtered by user, date range and form, and groups them on screen by
 * document, table, column and row. Page_Load wires the filter click and gives each data source its
 * SQL. SQLDocuments builds its where clause from the DateFrom, DateTo, DocId and UserId
 * properties, which read the filter controls and write them back in a normalized form. A filter
 * click rebinds the repeater, and the Selected event switches between the list and the no-data
 * table. rDocuments_ItemDataBound compares each row with the previous one, kept in four fields, so
 * it depends on the query's ordering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Torbeto.Domain;

using LantaVio;

public partial class Add_CommentsSummary : AddPage
{
    /// <summary>
    /// These fields hold the keys of the previously bound repeater row. The starting values -1 and
    /// "" mean no row yet, and rowId -1 is what keeps a separator off the first row.
    /// </summary>
    private int documentId = -1;
    private string columnId = "";
    private int rowId = -1;
    private string tableId = "";

    /// <summary>
    /// Filled from the filter in Page_Load and keyed by control id; the properties below read
    /// dtFrom, dtTo, ddlForms and ddlVrfUser from it.
    /// </summary>
    private Dictionary<string, IFilterControl> filterControls;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Event handlers are not kept between requests, so this wiring runs on every load,
        // postbacks included.
        this.filter.onFilterClick += new Filter.FilterClick(LogSummary_onFilterClick);

        filterControls = filter.FilterControls;

        // The SQL is rebuilt on each load from the posted filter values, so the rebind in the
        // filter click handler selects with the criteria just entered.
        dtSrcCommentsSummary.SetSql(SQLDocuments());
        dtSrcCommentsSummary.Selected += dtSrcCommentsSummary_Selected;
        dtSrcUsers.SetSql(SQLUsers());
        dtForms.SetSql(SQlForms());
    }

    public DateTime? DateFrom
    {
        get
        {
            DateTime dateFrom;

            // Reading has a side effect: a parsable date is written back in the culture's short
            // date format, and unparsable text is cleared, so the field shows what the query used.
            if (DateTime.TryParse(filterControls["dtFrom"].Value, out dateFrom))
            {
                filterControls["dtFrom"].Value = string.Format("{0:d}", dateFrom);
                return dateFrom;
            }
            else
            {
                filterControls["dtFrom"].Value = "";
                return null;
            }
        }
    }
    public DateTime? DateTo
    {
        get
        {
            DateTime dateTo;

            if (DateTime.TryParse(filterControls["dtTo"].Value, out dateTo))
            {
                filterControls["dtTo"].Value = string.Format("{0:d}", dateTo);

                // Parsed dates carry midnight, so adding 23:59:59 makes the upper bound include
                // the whole chosen day: a day parsed as 00:00:00 ends up at 23:59:59 of that same
                // day.
                DateTime date = dateTo.AddHours(23);
                return date.AddMinutes(59).AddSeconds(59);
            }
            else
            {
                filterControls["dtTo"].Value = "";
                return null;
            }
        }
    }
    public int? DocId
    {
        get
        {
            int docId;

            if (int.TryParse(filterControls["ddlForms"].Value, out docId))
            {
                // -1 is the value of the blank entry that SQlForms adds to the forms list, so it
                // means no form filter, as unparsable text does.
                if (docId != -1)
                    return docId;

                return null;
            }

            return null;
        }
    }

    public string UserId
    {
        get
        {
            // The blank first entry from SQLUsers has an empty value, which maps to null here and
            // leaves the user filter off.
            if (!String.IsNullOrEmpty(filterControls["ddlVrfUser"].Value))
                return filterControls["ddlVrfUser"].Value;
            else
                return null;
        }
    }

    #region Queries
    private string SQLDocuments()
    {
        string filterStr = "";
        // Each criterion is prefixed with " and ". Each property is read twice, and every read
        // also rewrites its filter control.
        if (UserId != null)
            filterStr += " and T1.UserId = {0}".Arguments(UserId.ToSql());

        if (DateFrom != null)
            filterStr += " and T1.DtTime >= {0}".Arguments(DateFrom.ToSql());

        if (DateTo != null)
            filterStr += " and T1.DtTime <= {0}".Arguments(DateTo.ToSql());

        if (DocId != null)
            filterStr += " and T1.DocumentId = {0}".Arguments(DocId.ToSql());

        // Substring(5) drops the leading " and " of the first criterion, so " and T1.DocumentId =
        // 7" becomes " where T1.DocumentId = 7"; with no criteria the query gets no where clause.
        if (filterStr != "")
            filterStr = " where " + filterStr.Substring(5);

        // EnableDelete is 1 only for comments whose UserId equals the current login returned by
        // suser_sname(). The join with vwAvlUsrDocuments limits rows to documents in that view.
        // The grouping in rDocuments_ItemDataBound compares neighbouring rows, so it depends on
        // this ordering.
        return @"
                select T2.Id, DocCode + ' - ' + Description Description, WebFrmFlName,
                T1.TableId, T1.ColumnId, T1.RowId, T1.DtTime, T1.Comment,
                T4.FllName,
                case
                    when T1.UserId = suser_sname() then 1
                    else 0
                end EnableDelete,
                Sort
                from Comments T1 
                    join vwAllDocuments T2 on T2.Id = T1.DocumentId
                    join vwAvlUsrDocuments T3 on T3.DocumentId = T1.DocumentId
                    join Users T4 on T1.UserId = T4.Id
                {0}
                order by Sort, T1.ColumnId, T1.RowId, T1.DtTime
            ".Arguments(filterStr);
    }
    private string SQLUsers()
    {
        // The blank row with value '' sorts first, and UserId treats it as no filter.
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
        // The -1 row with empty text is the no-form choice that DocId turns into null.
        return
@"	select * from(
					    select T1.Id as value, DocCode + ' - ' + Description as text, Sort
					    from vwAllDocuments T1
						     join vwAvlUsrDocuments T3 on T3.DocumentId = T1.Id
					    union all
    				    select -1 value, '' text, '0' as Sort
                    ) as T1  order by T1.Sort";

    }

    private string SQLDeleteComments(string dateTime, string tableId, string columnId, string rowId)
    {
        // DtTime is formatted with style 120 (yyyy-mm-dd hh:mi:ss) and matched as a prefix with
        // like, so the passed text selects every comment of that table, column and row whose time
        // starts with it. Quotes in it are doubled, and rowId is converted to an integer first.
        return @"delete Comments where convert(varchar (21), DtTime, 120) like '{0}%' and TableId = {1} and ColumnId = {2} and RowId = {3}".Arguments(dateTime.Replace("'", "''"), tableId.ToSql(), columnId.ToSql(), rowId.ToInt().ToSql());
    }
    #endregion

    #region Event Handlers

    void dtSrcCommentsSummary_Selected(object sender, SqlDataSourceStatusEventArgs e)
    {
        // AffectedRows holds the number of rows the select returned; zero shows the no-data table
        // instead of the repeater.
        if (e.AffectedRows == 0)
        {
            noDataTable.Visible = true;
            rDocuments.Visible = false;
        }
        else
        {
            noDataTable.Visible = false;
            rDocuments.Visible = true;
        }
    }

    protected void DeleteComment(object sender, EventArgs e)
    {
        // CommandArgument is read as dateTime;tableId;columnId;rowId in that order; with fewer
        // than four parts the indexing throws before anything is deleted.
        string[] commandArgs = (sender as ImageButton).CommandArgument.Split(new char[] { ';' });
        DbServer.Main.Execute(SQLDeleteComments(commandArgs[0], commandArgs[1], commandArgs[2], commandArgs[3]));

        // Rebinding reruns the select, so the removed comment drops out of the list.
        rDocuments.DataBind();
    }

    protected void rDocuments_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int docId = (int)(e.Item.DataItem as DataRowView).Row["Id"];
            string tableId = (string)(e.Item.DataItem as DataRowView).Row["TableId"];
            string columnId = (string)(e.Item.DataItem as DataRowView).Row["ColumnId"];
            int rowId = (int)(e.Item.DataItem as DataRowView).Row["RowId"];

            // The document header appears when the document changes, and the column header when
            // the document, table or column changes. The separator appears when any key changes,
            // except before the first row. With rows (5,A,C1,1), (5,A,C1,2), (5,A,C2,1) the first
            // row gets both headers, the second only a separator, and the third a column header
            // and a separator.
            if (docId != this.documentId)
            {
                HtmlTableRow trDocumentHeader = (HtmlTableRow)e.Item.FindControl("trDocumentHeader");
                trDocumentHeader.Visible = true;
            }
            
            if ((docId != this.documentId) ||
                (tableId != this.tableId) ||
                (columnId != this.columnId)) 
            {
                
                HtmlTableRow trColumnHeader = (HtmlTableRow)e.Item.FindControl("trColumnHeader");
                trColumnHeader.Visible = true;
            }

            if ((docId != this.documentId) ||
                (tableId != this.tableId) ||
                (columnId != this.columnId) ||
                (rowId != this.rowId))
            {
                if (this.rowId != -1)
                {
                    HtmlTableRow trRowSeperator = (HtmlTableRow)e.Item.FindControl("trRowSeperator");
                    trRowSeperator.Visible = true;
                }
            }

            // These are stored after the checks so the next item compares against this one; they
            // start fresh on each request along with the page object.
            this.documentId = docId;
            this.tableId = tableId;
            this.columnId = columnId;
            this.rowId = rowId;
        }
    }

    void LogSummary_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        // The filter argument is unused, because Page_Load already built the SQL from the posted
        // values and rebinding is enough. Update re-renders upCommentsSummaries with the new list.
        rDocuments.DataBind();
        upCommentsSummaries.Update();
    }
    #endregion
}
