/*
 * Edits one description record in the AdtPrgSmmTypes table. When the query string has an id, the
 * page loads that row into the text box on the first request and updates it on submit; without an
 * id it inserts a new row. Page_Load must run before SubmitClicked, because it copies the
 * query-string id into the id field that chooses between insert and update. After a successful
 * save, or a cancel, the browser is sent to the matching view page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class DataManagement_AdtFieldsControlQuestionsEdit : DtMngPage
{
    /// <summary>
    /// Empty means a new record. The field starts empty on every request and is filled only by
    /// Page_Load.
    /// </summary>
    private string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtDescription.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];

            // The row is loaded only on the first request, so on submit the posted text box value
            // is not replaced by the stored one.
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
                txtDescription.Text = dt.Rows[0]["Description"].ToString();
            }
        }
    }

    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            bool err = false;

            // ShowMessage writes the error text and returns true, so err is set and nothing is
            // saved.
            if (txtDescription.Text == "")
            {
                err = ShowMessage("Nenurodytas aprašymas.");
            }

            if (!err)
            {
                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(txtDescription.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, txtDescription.Text));
                }

                Page.Response.Redirect("AdtFieldsControlQuestionsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("AdtFieldsControlQuestionsView.aspx");
    }

    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;

        return true;
    }

    /// <summary>
    /// Wraps the value in single quotes and doubles any quote inside it. For example, 5 becomes
    /// '5', a'b becomes 'a''b', and null becomes ''.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    private string SQLMain(string id)
    {
        return string.Format(@"
                    select Id,  Description
                    from AdtPrgSmmTypes        
                    where Id = {0}
                ", SqlLiteral(id));
    }

    private string SQLInsert(string description)
    {
        return string.Format(@"insert into AdtPrgSmmTypes(Description) values ('{0}')", (description ?? "").Replace("'", "''"));
    }

    private string SQLUpdate(string id, string description)
    {
        return string.Format(@"update AdtPrgSmmTypes set Description = '{0}' where Id = {1}", (description ?? "").Replace("'", "''"), SqlLiteral(id));
    }
}
