/*
 * Adds or edits one SgnLvlGroups record: a number, a description and three rates. Rates are stored
 * as fractions but shown and typed as percentages. With an "id" in the query string the page loads
 * that record on first request; Submit checks that every field is filled, turns the percent text
 * back into fractions, and calls the insert or update procedure before returning to the list.
 * Exceptions, including bad number formats, go to the error label.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;
using LantaVio.Extenders;

public partial class DataManagement_SgnLvlGroupsEdit : DtMngPage
{
    string id = "";   

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Form.DefaultFocus = tbNo.ClientID;
        this.Form.DefaultButton = btnSubmit.UniqueID;

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            if (!IsPostBack) FillFormWithData();

        }
    }

    #region FormFunctions
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));
            if (dt.Rows.Count > 0)
            {
                tbNo.Text = dt.Rows[0]["No"].ToString();
                tbDescription.Text = dt.Rows[0]["Description"].ToString();
                // The P2 format multiplies by 100 and adds the current culture's percent sign,
                // e.g. 0.05 shows as "5.00 %" or "5,00 %" depending on culture.
                tbMinRate.Text = string.Format("{0:P2}", dt.Rows[0]["MinRate"]);
                tbMaxRate.Text = string.Format("{0:P2}", dt.Rows[0]["MaxRate"]);
                tbRtIncrement.Text = string.Format("{0:P2}", dt.Rows[0]["RtIncrement"]);
            }
        }
    }
    #endregion

    #region OnClickEvents
    protected void SubmitClicked(object sender, EventArgs e)
    {

        try
        {
            bool s = false;

            // Each failed check overwrites the message, so the one shown belongs to the earliest
            // empty field in the order number, description, minimum, maximum, increment.
            if (tbRtIncrement.Text == "")
            {
                s = ShowMessage("Nenurodytas lygio žingsnis.");
            }
            if (tbMaxRate.Text == "")
            {
                s = ShowMessage("Nenurodytas maksimalus lygis.");

            }
            if (tbMinRate.Text == "")
            {
                s = ShowMessage("Nenurodytas minimalus lygis.");
            }
            if (tbDescription.Text == "")
            {
                s = ShowMessage("Nenurodytas pavadinimas.");
            }        

            if (tbNo.Text == "")
            {
                s = ShowMessage("Nenurodytas numeris.");

            }
            if (s == false)
            {
                // Removing "%" and dividing by 100 reverses the display format: "5.00 %" parses as
                // 5.00 and becomes 0.05. Parsing follows the current culture; text that is not a
                // number throws and is shown below.
                decimal minRate = decimal.Parse(tbMinRate.Text.Replace("%", "")) / 100;
                decimal maxRate = decimal.Parse(tbMaxRate.Text.Replace("%", "")) / 100;
                decimal rtIncrement = decimal.Parse(tbRtIncrement.Text.Replace("%", "")) / 100;

                if (id == "")
                {
                    // The number must parse as an integer inside SQLInsert, or the exception stops
                    // the insert.
                    DbServer.Main.Execute(SQLInsert(tbNo.Text, tbDescription.Text, minRate, maxRate, rtIncrement));
                    tbDescription.Text = tbMaxRate.Text = tbMinRate.Text = tbNo.Text = tbRtIncrement.Text = "";
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, tbNo.Text, tbDescription.Text, minRate, maxRate, rtIncrement));
                }

                Page.Response.Redirect("SgnLvlGroupsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }

    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        // The text boxes are cleared, then the user returns to the list without saving.
        tbDescription.Text = tbMaxRate.Text = tbMinRate.Text = tbNo.Text = tbRtIncrement.Text = "";
        Page.Response.Redirect("SgnLvlGroupsView.aspx");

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
                    select Id, No, Description, MinRate, MaxRate, RtIncrement
                    from SgnLvlGroups
                    where Id = {0}
                    order by No
                ", int.Parse(id));
        return Msa;
    }
    private string SQLInsert(string no, string description, decimal minRate, decimal maxRate, decimal rtIncrement)
    {
        string Msa =
            string.Format
            (@"
                    execute spSgnLvlGroupsIns {0}, '{1}', {2}, {3}, {4}
                ",
            int.Parse(no), description.Replace("'", "''"), minRate.ToString().Replace(",", "."), maxRate.ToString().Replace(",", "."), rtIncrement.ToString().Replace(",", ".")
             );
        return Msa;
    }
    private string SQLUpdate(string id, string no, string description, decimal minRate, decimal maxRate, decimal rtIncrement)
    {
        string Msa =
            string.Format
            (@"
                    execute spSgnLvlGroupsUpd {5}, {0}, '{1}', {2}, {3}, {4}
                ",
            int.Parse(no), description.Replace("'", "''"), minRate.ToString().Replace(",", "."), maxRate.ToString().Replace(",", "."), rtIncrement.ToString().Replace(",", "."), int.Parse(id)
             );
        return Msa;
    }
    #endregion
}
