/*
 * Builds a read-only summary of documents and audit conclusions from SQL queries. On first load,
 * Page_Load gives the top-level documents and conclusions data sources their queries. As the
 * documents repeater binds, rptDocuments_ItemDataBound points each item's nested data source at
 * that document's rows. rptDocRsrRmr_ItemDataBound writes a fixed placeholder text where a row has
 * no comment.
 */
using Torbeto.Domain;
using Torbeto.Service;
using Torbeto.Domain.Types;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using LantaVio;
using System.Data;


public partial class DocRsrRmrSummary : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        (Master as Master_MasterPage).SetGrdDocRsrRmrVisibility(false);

        if (!IsPostBack)
        {
            // Queries are assigned only on the first load, and later postbacks use the data
            // sources as they already are.
            dtSrcRptDocuments.SetSql(SQLMainDocuments());
            dtSrcRptAdtConclusions.SetSql(SQLMainAdtConclusions());
        }
    }

    protected void rptDocuments_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            DataRow row = (e.Item.DataItem as DataRowView).Row;

            int Id = (int)(e.Item.DataItem as DataRowView).Row["Id"];

            // Each document item has its own nested data source. Giving it SQLMainDocumentsItems
            // with this row's Id limits the nested list to that document; for example, Id 5 yields
            // only rows whose DocId is 5.
            SqlDataSource dtSrcRptDocumentsItems = e.Item.FindControl("dtSrcRptDocumentsItems") as SqlDataSource;
            dtSrcRptDocumentsItems.SetSql(SQLMainDocumentsItems(Id));
        }
    }

    protected void rptDocRsrRmr_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            DataRow row = (e.Item.DataItem as DataRowView).Row;

            Literal ltrComment = (Literal)e.Item.FindControl("ltrComment");

            // DBNull and an empty string are treated alike, so both get the placeholder.
            string comment = (row["Comment"] is DBNull) ? "" : row["Comment"].ToString();

            // A non-empty comment leaves the literal as the markup bound it. The null check lets
            // items without an ltrComment control bind without error.
            if (comment == "" && ltrComment != null)
            {
                ltrComment.Text = "Išvados nėra";
            }
        }
    }

    private string SQLMainDocuments()
    {
        // Selects the documents with the two listed codes plus every document referenced by
        // AdtFields.AdtRslGnrDocumentId.
        return
            @"
                select Id, DocCode + ' - ' + Description Description, DocCode, WebFrmFlName
                from vwAllDocuments
                where DocCode in ('7.1','7.3')
                or Id in
                (
                    select AdtRslGnrDocumentId 
                    from AdtFields
                )
                order by Sort
            ";
    }

    private string SQLMainDocumentsItems(int id)
    {
        // Unpivots three columns of each non-group document into three rows, each with a fixed
        // label, the column's value as Comment and the column's name, so one document gives at
        // most three rows. The id is an int, so the format inserts only digits.
        return
            string.Format(
            @"
                    with X(DocId, Description, Comment, ColumName) as
                    (
                        select Id, 'Auditoriaus išvadoje', RsrRmrAdtConclusion, 'RsrRmrAdtConclusion'
                        from vwAllDocuments 
                        where [Group] = 0

                        union all
                    	
                        select Id, 'Audito ataskaitoje', RsrRmrAdtReport, 'RsrRmrAdtReport'
                        from vwAllDocuments 
                        where [Group] = 0
                    	
                        union all

                        select Id, 'Laiške vadovybei', RsrRmrLtrDirection, 'RsrRmrLtrDirection'
                        from vwAllDocuments 
                        where [Group] = 0
                    )
                    select *
                    from X
                    where DocId = {0}
                ", id);
    }

    private string SQLMainAdtConclusions()
    {
        return
            @"
                select Id, No, Description, Comment
                from AdtConclusions
                order by No
            ";
    }
}
