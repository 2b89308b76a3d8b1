/*
 * Edits one external document: its number, its description and its parent document group. When the
 * query string has an id, the page fills the form from vwAllDocuments and Documents on the first
 * request and saves through spDocumentsUpd; otherwise it saves through spDocumentsIns.
 * SQLDocParent, a recursive listing of DocGroups, feeds the parent drop-down list on every
 * request. Page_Load must set the id field before SubmitClicked runs, since that field picks
 * insert or update. After saving or cancelling, the browser goes to ExternalDocumentsView.aspx.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class DataManagement_ExternalDocumentsEdit : DtMngPage
{
    private string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = ddlParentId.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        // Set on every request, postbacks included, so the drop-down list always has its data
        // source query.
        dtSrcDocGroupsParent.SetSql(SQLDocParent());

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];

            // The form is filled only on the first request, so the user's posted values are not
            // overwritten on submit.
            if (!IsPostBack)
            {
                FillFormWithData();
            }
        }
    }

    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));

            if (dt.Rows.Count > 0)
            {
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtDescription.Text = dt.Rows[0]["Description"].ToString();

                // The stored DocGroupId must match one of the Value entries produced by
                // SQLDocParent for the selection to apply.
                ddlParentId.SelectedValue = dt.Rows[0]["DocGroupId"].ToString();
            }
        }
    }

    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            bool err = false;

            // Each failed check overwrites myErrMsg, so only the last failing message is shown.
            // With all three fields empty, the user sees the parent group message.
            if(txtDescription.Text == "")
            {
                err = ShowMessage("Nenurodytas pavadinimas.");
            }
            if (txtNo.Text == "")
            {
                err = ShowMessage("Nenurodytas numeris.");
            }
            if (ddlParentId.SelectedValue == "")
            {
                err = ShowMessage("Nenurodytas pagrindas.");
            }

            if (!err)
            {
                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }

                Page.Response.Redirect("ExternalDocumentsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("ExternalDocumentsView.aspx");
    }

    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;

        return true;
    }

    private static string SqlLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    private string SQLMain(string id)
    {
        return string.Format(@"
                   select T1.Id, T1.DocCode, T1.Description, T1.DocGroupId, T2.No
                    from vwAllDocuments T1
	                    join Documents T2 on T2.Id = T1.Id
                    where T1.IsExternal = 1
	                    and T1.[Group] = 0
                        and T1.Id = {0}
                    order by  Sort
                ", SqlLiteral(id));
    }

    /// <summary>
    /// Builds the drop-down items: a leading empty item, then every DocGroups node with its dotted
    /// number and its description cut to 60 characters plus '...'. Sort pads each level to three
    /// digits so that number order holds under text ordering. For example, root No 7 with child No
    /// 12 gives No '7.12' and Sort '007.012'. The empty item's Sort '0' is a prefix of every padded
    /// key, so it comes first.
    /// </summary>
    private string SQLDocParent()
    {
        return @"
                with DocGroupsTmp (Id, ParentId, No, Description, Sort)
                as
                (
	                select Id, ParentId, convert(varchar(max), No) as No, Description,
		                convert(varchar (100), replicate('0', 3 - len(convert(varchar(100), No))) + convert(varchar (100), No)) as Sort
	                from DocGroups
	                where ParentId is null

	                union all
                	
	                select T1.Id, T1.ParentId, convert(varchar(max),T2.No) + '.' + convert(varchar(max),T1.No), T1.Description,
		                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from DocGroups as T1
		                inner join DocGroupsTmp as T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), id), No + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from DocGroupsTmp
                order by Sort
            ";
    }

    /// <summary>
    /// An empty parent id is passed as the SQL keyword null, not as a quoted string. The
    /// description is inserted twice through the same {2} placeholder.
    /// </summary>
    private string SQLInsert(string parentId, string no, string description)
    {
        return string.Format(@"
                    execute spDocumentsIns {0}, {1}, '{2}', '{2}', 1
                ",
                                parentId == "" ? "null" : SqlLiteral(parentId), SqlLiteral(no), (description ?? "").Replace("'", "''"));
    }

    private string SQLUpdate(string id, string parentId, string no, string description)
    {
        return string.Format(@"
                    execute spDocumentsUpd {0}, {1}, {2}, '{3}', '{3}'
                ",
                                SqlLiteral(id), parentId == "" ? "null" : SqlLiteral(parentId), SqlLiteral(no), (description ?? "").Replace("'", "''"));
    }
}
