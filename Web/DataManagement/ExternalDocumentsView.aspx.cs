/*
 * Lists the external documents that are not groups, from vwAllDocuments joined to Documents, and
 * deletes one through spDocumentsDel when its button is clicked.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class DataManagement_ExternalDocumentsView : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        tdError.Visible = false;

        // The query is set on every request, so the data source has it when the repeater rebinds
        // after a delete.
        dtSrcExternalDocuments.SetSql(SQLMain());
    }

    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;

            DbServer.Main.Execute(SQLDelete(id));
            rExternalDocuments.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLMain()
    {
        return @"
            select T1.Id, T1.DocCode, T1.Description, T1.DocGroupId, T2.No
            from vwAllDocuments T1
	            join Documents T2 on T2.Id = T1.Id
            where T1.IsExternal = 1
	            and T1.[Group] = 0
            order by  Sort
        ";
    }

    private string SQLDelete(string id)
    {
        return string.Format(@"execute spDocumentsDel {0}", "'" + (id ?? "").Replace("'", "''") + "'");
    }
}
