/*
 * Adds or edits one item in a tree of items that belongs to an evaluation group. Page_Load binds
 * two lists: the evaluation groups, and the possible parent items of the group remembered in
 * session from the list page. It then reads the optional "id" and, on first load, fills the form
 * and locks the Group flag. SubmitClicked validates the input and decides whether the item gets
 * its group id or null, based on whether a parent was chosen. It then calls the insert or update
 * stored procedure and returns to the view page. SqlId turns the selected ids into SQL literals
 * for every query that takes one.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;
using LantaVio.Extenders;

public partial class DataManagement_SgnDstEvlItemsEdit : DtMngPage
{
    /// <summary>
    /// Empty means insert mode. It is reset on each request and set from the query string in
    /// Page_Load.
    /// </summary>
    string id = "";    

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Form.DefaultFocus = txtNo.ClientID;
        this.Form.DefaultButton = btnSubmit.UniqueID;

        // The filter list SQL is set on every request so the list and its selection survive
        // postbacks.
        dtSrcSgnDstEvlItemsFilter.SetSql(SQLFilter());

        // The evaluation group chosen in the filter on the list page is kept in session; without
        // it the parent list is built for a null group and shows only the blank row, because "=
        // null" matches nothing in SQL.
        if (Session["SgnDstEvlItemsFilterSelectedValue"] != null && (string)Session["SgnDstEvlItemsFilterSelectedValue"] != "null")
        {            
             // SqlId parses the session value, so a non-numeric value makes every request to this
             // page throw here.
             dtSrcSgnDstEvlItems.SetSql(SQLParent(Session["SgnDstEvlItemsFilterSelectedValue"].ToString()));            
             // The group is preselected only on first load. The parent list is always built from
             // the session group, not from the current selection in the group list.
             if (!IsPostBack) ddlSgnDstEvaluation.SelectedValue = Session["SgnDstEvlItemsFilterSelectedValue"].ToString();            
        }
        else            
            dtSrcSgnDstEvlItems.SetSql(SQLParent("null"));

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            if (!IsPostBack) FillFormWithData();

        }
    }
       
    #region FormFunctions
    /// <summary>
    /// A null ParentId becomes "", which selects the blank first row of the parent list.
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
                ddlParentId.SelectedValue = dt.Rows[0]["ParentId"].ToString();            
                // The Group flag is fixed once the record exists, so the checkbox is locked in
                // edit mode.
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                cbGroup.Enabled = false;
            }
        }
    }     
    #endregion

    #region OnClickEvents
    protected void SubmitClicked(object sender, EventArgs e)
    {

        try
        {
            // s turns true on any failed check; only the last message written stays visible.
            bool s = false;
            // Examples: group "4" with no parent sends "4"; group "4" with parent "12" sends
            // "null"; no group with parent "12" sends "", which SqlId also turns into null.
            string sgnDstEvaluationId = "";
            if (txtDescription.Text == "")
            {
                s = ShowMessage("Nenurodytas klausimas.");
            }           
            if (txtNo.Text == "")
            {
                s = ShowMessage("Nenurodytas numeris.");
            }
            // When a parent item is chosen, the evaluation group is sent as null: a child hangs
            // under its parent, and only top-level items carry the group.
            if (ddlSgnDstEvaluation.SelectedValue != "" && ddlParentId.SelectedValue != "")
            {
                sgnDstEvaluationId = "null";
            }
            else
            {
                sgnDstEvaluationId = ddlSgnDstEvaluation.SelectedValue;
            }
            // At least one of group or parent must be set, otherwise the item would belong to no
            // tree.
            if (ddlSgnDstEvaluation.SelectedValue == "" && ddlParentId.SelectedValue == "")
            { 
                s = ShowMessage("Nenurodyta reikšmingo iškraipymo grupė.");
            }
           

            // The checks above only set s, so nothing is written unless all of them passed.
            if (s == false)
            {
                if (id == "")
                {
                    // The Group checkbox is passed as the literal 1 or 0.
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, sgnDstEvaluationId,
                        txtNo.Text, cbGroup.Checked ? "1" : "0", txtDescription.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, sgnDstEvaluationId,
                        txtNo.Text, cbGroup.Checked ? "1" : "0", txtDescription.Text));
                }

                Page.Response.Redirect("SgnDstEvlItemsView.aspx");
            }
        }
        catch (Exception ex)
        {
            // Parse failures from SqlId or int.Parse, and database errors, are shown here instead
            // of redirecting.
            myErrMsg.Text = ex.Message;
        }

    }

    /// <summary>
    /// Leaves without saving; the session filter is left unchanged for the view page.
    /// </summary>
    protected void CancelClicked(object sender, EventArgs e)
    {        
        Page.Response.Redirect("SgnDstEvlItemsView.aspx");
    }
    #endregion

    #region SQLs
   
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }

    private string SQLMain(string id)
    {
        string Msa =
            string.Format
            (@"
                    select Id, ParentId, No, [Group], Description
                    from SgnDstEvlItems
                    where Id = {0}
                ", int.Parse(id));
        return Msa;
    }
    /// <summary>
    /// This tree of evaluation groups is built the same way as in SQLParent. The blank row's Sort
    /// of '0' orders before padded values such as "001", so it comes first, and names longer than
    /// 60 characters are cut and marked with "...".
    /// </summary>
    private string SQLFilter()
    {
        string Msa =
            @"
                with SgnDstEvaluationsTmp (Id, ParentId, Name, No, Sort)
                as
                (
                    select Id, ParentId, Name, convert(varchar(max), No) as No,
                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
                    from SgnDstEvaluations
                    where ParentId is null

                    union all

                    select T1.Id, T1.ParentId, T1.Name, T2.No + '.' + convert(varchar(max), T1.No),
                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
                    from SgnDstEvaluations as T1
                        inner join SgnDstEvaluationsTmp as T2 on T2.Id = T1.ParentId

                )
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), Id) as Value, (No + ' - ' + left(Name, 60) + case when len(Name) > 60 then '...' else '' end) as Text, Sort
                from SgnDstEvaluationsTmp as T1
                order by Sort
            ";        
        return Msa;
    }
    /// <summary>
    /// The argument is a group Id or the text "null"; it goes through SqlId, so anything else
    /// non-numeric throws.
    /// </summary>
    private string SQLParent(string sgnLvlItemId)
    {
        // The roots are the top-level items of the given group, and the recursion adds all of
        // their descendants. Only rows with Group = 1 are offered as parents, so leaf items never
        // appear even when they have children.
        string Msa =
            string.Format
            (@"
                   with SgnDstEvlItmTmp (Id, ParentId, SgnDstEvaluationId,  ReqNo, [Group], Description, Sort)
                    as
                    (
	                    select Id, ParentId, SgnDstEvaluationId, convert(varchar(max), No) as ReqNo, [Group], Description,
	                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                    from SgnDstEvlItems
	                    where ParentId is null
		                    and SgnDstEvaluationId = {0}

	                    union all

	                    select T1.Id, T1.ParentId, T1.SgnDstEvaluationId, T2.ReqNo + '.' + convert(varchar(max), T1.No), T1.[Group], T1.Description,
	                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from SgnDstEvlItems as T1
		                    inner join SgnDstEvlItmTmp as T2 on T2.Id = T1.ParentId

                    )
                    select '' as Value, '' as Text, '0' as Sort

                    union all

                    select convert(varchar(max), Id), ReqNo + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                    from SgnDstEvlItmTmp
                    where [Group] = 1
                    order by Sort 
                ",
             SqlId(sgnLvlItemId));

             return Msa;
    }

    /// <summary>
    /// An empty description is sent as SQL null rather than ''. For example, no "3", group "1" and
    /// description "" give: execute spSgnDstEvlItemsIns null, 5, 3, 1, null (with parent "" and
    /// evaluation "5").
    /// </summary>
    private string SQLInsert(string parentId, string sgnLvlEstimationId, string no, string group, string description)
    {
        string Msa =
            string.Format
            (@"
                    execute spSgnDstEvlItemsIns  {0}, {1}, {2}, {3}, {4}
                ",
           SqlId(parentId),
           SqlId(sgnLvlEstimationId),
           int.Parse(no), group, description == "" ? "null" : "'" + description.Replace("'", "''") + "'"
             );
        return Msa;
    }
    /// <summary>
    /// The parameter order matches SQLInsert, with the item id in front.
    /// </summary>
    private string SQLUpdate(string id, string parentId, string sgnLvlEstimationId, string no, string group, string description)
    {
        string Msa =
            string.Format
            (@"
                    execute spSgnDstEvlItemsUpd {0}, {1}, {2}, {3}, {4}, {5}
                ",
           int.Parse(id),
           SqlId(parentId),
           SqlId(sgnLvlEstimationId),
           int.Parse(no), group, description == "" ? "null" : "'" + description.Replace("'", "''") + "'"
             );

        return Msa;
    }

    /// <summary>
    /// Both "" and "null" become SQL null; anything else must parse as an integer and is written
    /// back as digits, so no text reaches the SQL unchecked.
    /// </summary>
    private string SqlId(string value)
    {
        // Example: "07" becomes "7", and "abc" throws FormatException.
        return value == "" || value == "null" ? "null" : int.Parse(value).ToString();
    }
    #endregion
}
