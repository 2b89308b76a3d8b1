/*
 * Adds or edits one Assertions record. An "id" in the query string switches the page to edit mode
 * and, on first load only, fills the text boxes from the database; without it, Submit inserts a
 * new row. Submit requires a description, saves, then returns to the list page. Exceptions are
 * written to the error label instead of leaving the page.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;

public partial class DataManagement_AssertionsEdit : DtMngPage
{
    /// <summary>
    /// Empty means insert mode; Page_Load sets it again on each request, because the page object
    /// does not carry fields across postbacks.
    /// </summary>
    string id = "";
    protected void Page_Load(object sender, EventArgs e)
    {

        this.Form.DefaultFocus = tbDescription.ClientID;
        this.Form.DefaultButton = btnSubmit.UniqueID;

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            // Filling only when not a postback keeps the user's typed changes from being
            // overwritten by database values on Submit.
            if (!IsPostBack) FillFormWithData();
        }
    }

    #region FormFunctions
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));
            // If no row has this id, the fields stay blank.
            if (dt.Rows.Count > 0)
            {
                tbDescription.Text = dt.Rows[0]["Description"].ToString();
                txtMtdReference.Text = dt.Rows[0]["MtdReference"].ToString();
         }
        }
    }
    #endregion

    #region OnClickEvents
    protected void SubmitClicked(object sender, EventArgs e)
    {

        try
        {
            // Becomes true when any check fails, which blocks the save.
            bool s = false;

            if (tbDescription.Text == "")
            {
                s = ShowMessage("Nenurodytas aprašas.");
            }


            if (s == false)
            {


                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(tbDescription.Text, txtMtdReference.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, tbDescription.Text, txtMtdReference.Text));
                }

                Page.Response.Redirect("AssertionsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }

    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("AssertionsView.aspx");
    }
    #endregion

    #region SQLs
   
    /// <summary>
    /// Returning true lets each check set the message and flag the failure in one assignment.
    /// </summary>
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
                    select Id, Description, MtdReference
                    from Assertions
                    where Id = {0}
                ", int.Parse(id));
        return Msa;
    }
    private string SQLInsert(string description, string mtdReference)
    {
        string Msa =
            string.Format
            (@"insert into Assertions (Description, MtdReference) values ('{0}', '{1}')", description.Replace("'", "''"), mtdReference.Replace("'", "''")
             );
        return Msa;
    }


    private string SQLUpdate(string id, string description, string mtdReference)
    {
        string Msa =
            string.Format
            (@"update Assertions set Description =  '{0}', MtdReference  = '{1}' where Id = {2}", 
               description.Replace("'", "''"), mtdReference.Replace("'", "''"), int.Parse(id));

        return Msa;
    }
 #endregion
}
