/*
 * Shows, for the field id given in the query string, the assertions that have at least one filled
 * procedure, with each assertion's procedures in a nested list, plus a summary list loaded by
 * stored procedure. BindData sets the top-level and summary data sources on the first request.
 * Each top-level item's bind event then points its nested data source at that assertion's
 * procedures. Each procedure's bind event puts the noAddData text in place of blank values.
 * RowSpan counts the same filtered procedures, so its figure lines up with the nested rows.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Torbeto.Domain;
using Torbeto.Service;
using Torbeto.Domain.Types;
using Torbeto.Repository;
using ASP;
using log4net;
using LantaVio;
using System.Web.Profile;

public partial class AdtRslGeneralizations : AddPage
{
	#region Constants and Fields

    protected int rowNo = 1;

    /// <summary>
    /// Placeholder text shown in place of any empty procedure value, including the document link
    /// text.
    /// </summary>
    private const string noAddData = "Neužpildytas ADD";

	#endregion

	#region Properties

	/// <summary>
	/// Convert.ToInt32 turns a missing query parameter into 0, which matches no rows; a non-numeric
	/// value throws FormatException.
	/// </summary>
	private int AdtFieldId
	{
		get
		{
            return Convert.ToInt32(Request.QueryString["AdtFieldId"]);
		}
	}

	#endregion
		
	#region Methods

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            BindData();
        }
    }

    private void BindData()
    {
        // The main query runs once here only to test for rows; if there are none the repeater is
        // hidden and its data source is left without SQL.
        if (DbServer.Main.GetDataTable(SQLMainAdtRslGeneralizations()).Rows.Count > 0)
        {
            dtSrcAdtRslGeneralizations.SetSql(SQLMainAdtRslGeneralizations());
        }
        else
        {
            rptAdtRslGeneralizations.Visible = false;
        }

        // The summaries source is set whether or not any generalization rows exist.
        dtSrcAdtPrgSummaries.SetSql(SQLAdtRslSummaries());
    }

    protected void rptAdtRslGeneralizations_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int AssertionId = (int)(e.Item.DataItem as DataRowView).Row["AssertionId"];

            // The nested data source is looked up under the item's first child control, so the
            // item template's layout must keep it there.
            var dtSrcAdtProcedures = e.Item.Controls[0].FindControl("dtSrcAdtProcedures") as SqlDataSource;

            dtSrcAdtProcedures.SetSql(SQLMainItemsAdtProcedures(AssertionId));
        }   
    }

    protected void rptAdtRslGnrPrgProcedures_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // DBNull.ToString() returns an empty string, so database nulls reach the empty-string
            // tests below; the "NULL" comparison is case-insensitive through ToUpper.
            string comment = (e.Item.DataItem as DataRowView).Row["Comment"].ToString();
            string doc = (e.Item.DataItem as DataRowView).Row["DocDescription"].ToString();
            string sum = (e.Item.DataItem as DataRowView).Row["Sum"].ToString();
            string conclusion = (e.Item.DataItem as DataRowView).Row["Conclusion"].ToString();

            if (comment == "" || comment.ToUpper() == "NULL")
            {
                (e.Item.FindControl("ltrComment") as Label).Text = noAddData;
            }
            // With no document, the link shows the placeholder and is disabled so it cannot be
            // followed.
            if (doc == "" || doc.ToUpper() == "NULL")
            {
                var hlDocument = e.Item.FindControl("hlDocument") as HyperLink;
                hlDocument.Text = noAddData;
                hlDocument.Enabled = false;
            }
            if (sum == "" || sum.ToUpper() == "NULL")
            {
                (e.Item.FindControl("ltrSum") as Label).Text = noAddData;
            }
            if (conclusion == "" || conclusion.ToUpper() == "NULL")
            {
                (e.Item.FindControl("ltrConclusion") as Label).Text = noAddData;
            }
        }
    }
    
    /// <summary>
    /// Returns the number of filled procedures for the assertion plus 2 as a string; for example, 3
    /// matching procedures give "5". A value that does not parse as an int gives assertion id 0.
    /// </summary>
    public string RowSpan(object value)
    {
        int AssertionId = 0;
        int.TryParse(value.ToString(), out AssertionId);

        DataTable dt = DbServer.Main.GetDataTable(SQLRowSpan(AssertionId));

        // count(*) always yields one row, so Rows[0] exists; the empty and "NULL" checks only
        // guard the text form of that count.
        if (dt.Rows[0]["RowSpan"].ToString().ToUpper() != "NULL" && dt.Rows[0]["RowSpan"].ToString() != "")
        {
            return (int.Parse(dt.Rows[0]["RowSpan"].ToString()) + 2).ToString();
        }

        return "";
    }

    #region Sql

    /// <summary>
    /// Distinct is needed because the join to AdtProcedures repeats an assertion once per matching
    /// procedure.
    /// </summary>
    private string SQLMainAdtRslGeneralizations()
    {
        return string.Format(@"
            select distinct T2.Id, T1.Id AssertionId, T1.Description, T2.Conclusion
            from Assertions T1
	            join AdtFldAssertions T2 on T1.Id = T2.AssertionId
	            join AdtFields T3 on T3.Id = T2.AdtFieldId
	            join AdtProcedures T4 on T4.AdtFieldId = T3.Id and T4.AssertionId = T1.Id
            where T3.Id = {0}
	            and (T4.Sum is not null
	            or T4.Comment is not null
	            or T4.Conclusion is not null
	            or T4.DocumentId is not null)
            order by Description
            ", AdtFieldId);
    }

    /// <summary>
    /// The left join keeps procedures with no document; DocDescription is then null and is replaced
    /// by the placeholder in the procedure bind event.
    /// </summary>
    private string SQLMainItemsAdtProcedures(int AssertionId)
    {
        return string.Format(@"
                select T1.Id, T1.Comment, T1.Sum, T1.Conclusion, T1.AssertionId, 
	                T2.DocCode + ' - ' + T2.Description as DocDescription, T2.WebFrmFlName as DocWebFrmFlName
                from AdtProcedures T1
	                left outer join vwAllDocuments T2 on T1.DocumentId = T2.Id
                where T1.AdtFieldId = {0}
                    and T1.AssertionId = {1}
	                and (T1.Sum is not null
	                or T1.Comment is not null
	                or T1.Conclusion is not null
	                or T1.DocumentId is not null)
                order by T1.No
            ", AdtFieldId, AssertionId);
    }

    /// <summary>
    /// Uses the same non-empty filter as SQLMainItemsAdtProcedures so the count matches the rows
    /// that the nested repeater shows.
    /// </summary>
    private string SQLRowSpan(int AssertionId)
    {
        return string.Format(@"
            select count(*) as RowSpan
            from AdtProcedures T1
	            left outer join vwAllDocuments T2 on T1.DocumentId = T2.Id
            where T1.AdtFieldId = {0}
	            and AssertionId = {1}
	            and (T1.Sum is not null
	            or T1.Comment is not null
	            or T1.Conclusion is not null
	            or T1.DocumentId is not null)
            ", AdtFieldId, AssertionId);
    }

    private string SQLAdtRslSummaries()
    {
        return string.Format(@"
            execute spAdtPrgSummariesGet {0}
            ", AdtFieldId);
    }

    #endregion

	#endregion
}
