/*
 * Adds or edits one document record filed under a document group. Page_Load binds the parent-group
 * list's SQL, reads the optional "id" from the query string and, on first load only, fills the
 * form through FillFormWithData. SubmitClicked checks the three inputs and then either runs an
 * insert stored procedure or a direct update, depending on whether an id was given, and returns to
 * the list page. The id field is the state these methods share: empty means insert mode, anything
 * else means edit mode.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;
using LantaVio.Extenders;

public partial class DataManagement_QstDocumentsEdit : DtMngPage
{
    /// <summary>
    /// Empty means a new record. It is set again from the query string on every request, because
    /// the page object and its fields are rebuilt on each postback.
    /// </summary>
    string id = "";  

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Form.DefaultFocus = ddlParentId.ClientID;
        this.Form.DefaultButton = btnSubmit.UniqueID;

        // The data source's SQL is set on every request because it is not kept between postbacks.
        dtSrcDocGroupsParent.SetSql(SQLDocParent());

        // Without an id the page stays in insert mode and the default title is kept.
        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            // Filled only on the first load, so values the user typed before a postback are not
            // overwritten with the stored ones.
            if (!IsPostBack) FillFormWithData();
        }
    }
       
    #region FormFunctions
    /// <summary>
    /// SQLMain returns a row only for documents whose form file name matches one of four pages, so
    /// an id for any other document leaves the fields empty.
    /// </summary>
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));
            if (dt.Rows.Count > 0)
            {
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtDescription.Text = dt.Rows[0]["Description"].ToString();
                // The value must match an item in the parent list or ASP.NET throws; the list's
                // Value is the group Id as text.
                ddlParentId.SelectedValue = dt.Rows[0]["DocGroupId"].ToString();
           }
        }
    }
    #endregion

    #region OnClickEvents
    protected void SubmitClicked(object sender, EventArgs e)
    {

        try
        {
            // Each failed check sets s to true and overwrites the message label, so when several
            // fields are blank only the last message is shown.
            bool s = false;
            if (txtDescription.Text == "")
            {
                s = ShowMessage("Nenurodytas pavadinimas.");
            }
            if (txtNo.Text == "")
            {
                s = ShowMessage("Nenurodytas numeris.");
            }
            // The parent is required here, so the "null" branch in SQLInsert and SQLUpdate is
            // never reached from this page.
            if (ddlParentId.SelectedValue == "")
            {
                s = ShowMessage("Nenurodytas pagrindas.");

            }
            if (s == false)
            {


                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }

                Page.Response.Redirect("MngGnrQstDocuments.aspx");
            }
        }
        catch (Exception ex)
        {
            // A non-numeric number (int.Parse) or a database error ends up here, and the form
            // stays open with the message.
            myErrMsg.Text = ex.Message;
        }

    }

    protected void CancelClicked(object sender, EventArgs e)
    {        
        Page.Response.Redirect("MngGnrQstDocuments.aspx");
    }
    #endregion

    #region SQLs
   
    /// <summary>
    /// Always returns true, so the caller can show the text and mark the failure in one assignment.
    /// </summary>
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }

    /// <summary>
    /// int.Parse makes a non-numeric id throw before any query runs; the join to Documents supplies
    /// the No column read by FillFormWithData.
    /// </summary>
    private string SQLMain(string id)
    {
        string Msa =
            string.Format
            (@"
                    select vwAllDocuments.Id, vwAllDocuments.DocCode, vwAllDocuments.Description, vwAllDocuments.DocGroupId, Documents.No No
                    from vwAllDocuments
                        join Documents on Documents.Id = vwAllDocuments.Id
                    where ((PATINDEX('%Questionaries.aspx%', vwAllDocuments.WebFrmFlName) > 0) 
OR (PATINDEX('%CstBsnInfo.aspx%', vwAllDocuments.WebFrmFlName) > 0) 
OR (PATINDEX('%PsbDoAdtEstimations.aspx%', vwAllDocuments.WebFrmFlName) > 0)
OR (PATINDEX('%IntCstData.aspx%', vwAllDocuments.WebFrmFlName) > 0)
)
                        and vwAllDocuments.Id = {0}
                    order by Sort
                ", int.Parse(id));
        return Msa;
    }    
   /// <summary>
   /// A recursive CTE walks the groups from the roots down. ReqursiveNo chains the numbers with
   /// dots, and Sort pads each number to three digits so that text order follows tree order: a
   /// child 2 under root 10 gets "10.2" and sorts as "010.002", which comes after "002". The blank
   /// row has an empty Sort, so it is listed first.
   /// </summary>
   private string SQLDocParent()
    {
        string Msa = @"
                with DocGroupsTree (Id, ParentId, ReqursiveNo, No, Description, Sort)
                as
                (
                    select Id, ParentId, convert(varchar(max), No) as ReqursiveNo, No, Description,
                        convert(varchar (max), replicate('0', 3 - len(convert(varchar(max), No))) + convert(varchar (max), No)) as Sort
                    from DocGroups
                    where ParentId is null

                    union all
                	
                    select T1.Id, T1.ParentId, convert(varchar(max),T2.ReqursiveNo) + '.' + convert(varchar(max),T1.No), T1.No, T1.Description,
                        convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
                    from DocGroups as T1
                        inner join DocGroupsTree as T2 on T2.Id = T1.ParentId
                )
                select '' Value, '' Text, '' Sort

                union all

                select convert(varchar(max), Id),
                    ReqursiveNo + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end as Description, Sort
                from DocGroupsTree
                order by Sort
            ";
        return Msa;
    }
    /// <summary>
    /// Numbers and ids are parsed as integers, and quotes in the description are doubled. For
    /// example, no "7", description "A'B" and parent "3" give: execute spQuestionariesDocIns 7,
    /// 'A''B', 3.
    /// </summary>
    private string SQLInsert(string parentId, string no, string description)
    {
        string Msa =
            string.Format
            (@"
                    execute spQuestionariesDocIns {0}, '{1}', {2}
                ",
               int.Parse(no), description.Replace("'", "''"),
               parentId == ""? "null" : int.Parse(parentId).ToString()
             );
        return Msa;
    }


    /// <summary>
    /// The same description is written to both Description and CntDescription; placeholder {0} is
    /// the id, {1} the parent, {2} the number and {3} the description.
    /// </summary>
    private string SQLUpdate(string id, string parentId, string no, string description)
    {
        string Msa =
            string.Format
            (@"
                    update Documents
                    set No = {2},
	                    Description = '{3}', 
	                    CntDescription = '{3}',
	                    DocGroupId = {1}
                    where Id = {0}
                ",
               int.Parse(id), parentId == "" ? "null" : int.Parse(parentId).ToString(),
               int.Parse(no), description.Replace("'", "''")
             );

        return Msa;
    }
 #endregion
}
