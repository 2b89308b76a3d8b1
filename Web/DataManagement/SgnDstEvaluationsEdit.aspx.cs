/*
 * Edit form for SgnDstEvaluations rows: with an "id" query parameter it loads and updates that
 * row, without one it inserts a new row. Page_Load sets the form's default focus and button and
 * gives the parent dropdown its query on every request. On the first load of an existing row it
 * fills the controls through FillFormWithData. SubmitClicked checks the name and number, runs an
 * insert or update stored procedure and redirects to the list page. Any exception's message is
 * shown in myErrMsg.
 */
using System;
using System.Data;

using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;
using Torbeto.Domain;
using System.Web.Profile;

public partial class DataManagement_SgnDstEvaluationsEdit : DtMngPage
{
    /// <summary>
    /// An empty string means a new row. It is set from the query string on each request, since
    /// fields reset between requests.
    /// </summary>
    private string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtNo.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        dtSrcParent.SetSql(SQLParent());
        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            
            // Filled only on the first load, so values typed by the user are not overwritten on
            // postback.
            if (!Page.IsPostBack)
                FillFormWithData();

        }



    }
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));
            // If no row matches, the form is left empty.
            if (dt.Rows.Count > 0)
            {
                // A null ParentId becomes "" through ToString, which matches the blank first
                // option from SQLParent.
                ddlParentId.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtName.Text = dt.Rows[0]["Name"].ToString();
                txtHdrDescription.Text = dt.Rows[0]["HdrDescription"].ToString();
                txtDescription.Text = dt.Rows[0]["Description"].ToString();
                // The cast needs a non-null bit value. The checkbox is disabled so an existing
                // row's group flag cannot be changed here.
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                cbGroup.Enabled = false;
                cbRskLvlEstimated.Checked = (bool)dt.Rows[0]["RskLvlEstimated"];
            }
        }
    }
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            bool error = false;
            // Both checks always run; when both fields are empty, the number message overwrites
            // the name message.
            if (txtName.Text == "")
                error = ShowMessage("Nenurodytas pavadinimas.");
            if (txtNo.Text == "")
                error = ShowMessage("Nenurodytas numeris.");

            if (!error)
            {
                // The id decides the procedure: empty inserts, any other value updates that row.
                // Checkboxes are sent as "1" or "0".
                if (id == "")
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, txtNo.Text, cbGroup.Checked ? "1" : "0",
                    txtName.Text, txtHdrDescription.Text, txtDescription.Text,  cbRskLvlEstimated.Checked ? "1" : "0"));
                else
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, txtNo.Text, cbGroup.Checked ? "1" : "0",
                    txtName.Text, txtHdrDescription.Text, txtDescription.Text,  cbRskLvlEstimated.Checked ? "1" : "0"));

                // Reached only after the execute succeeds.
                Page.Response.Redirect("SgnDstEvaluationsView.aspx");
            }

        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("SgnDstEvaluationsView.aspx");
    }
    /// <summary>
    /// Returns true so a caller can set its error flag in the same statement.
    /// </summary>
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }

    private string SQLMain(string id)
    {
        // int.Parse throws on a non-numeric id.
        return string.Format(@"
                    select Id, ParentId, No, [Group], Name, HdrDescription, Description, RskLvlEstimated
                    from SgnDstEvaluations
                    where Id = {0}
                ", int.Parse(id));
    }

    private string SQLParent()
    {
        // Dropdown items for the parent. A blank first row with Sort '0' lets a row have no
        // parent. Each Text is the dotted number path plus up to 60 name characters, such as "2.5
        // - " and the name. Sort pads numbers to three digits per level so children follow their
        // parent.
        return $@"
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
    }
    private string SQLInsert(string parentId, string no, string group, string name, string hdrDescription, string description, string rskLvlEstimated)
    {
        // An empty parentId becomes SQL null. no must parse as an int or this throws. Text values
        // have single quotes doubled so they stay inside their quoted literal, so "it's" is sent
        // as 'it''s'.
        return string.Format(@"
                    execute spSgnDstEvaluationsIns {0}, {1}, {2}, '{3}', '{4}', '{5}', {6}
                ", parentId == "" ? "null" : int.Parse(parentId).ToString(), int.Parse(no), group,  name.Replace("'", "''"), hdrDescription.Replace("'", "''"), description.Replace("'", "''"), rskLvlEstimated);
    }
    private string SQLUpdate(string id, string parentId, string no, string group, string name, string hdrDescription, string description, string rskLvlEstimated)
    {
        // Same conversions as SQLInsert, with the row id first.
        return string.Format(@"
                    execute spSgnDstEvaluationsUpd {0}, {1}, {2}, {3}, '{4}', '{5}', '{6}', {7}
                ", int.Parse(id), parentId == "" ? "null" : int.Parse(parentId).ToString(), int.Parse(no), group, name.Replace("'", "''"), hdrDescription.Replace("'", "''"), description.Replace("'", "''"), rskLvlEstimated);

    }
}
