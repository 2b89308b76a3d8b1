/*
 * Edits one AdtFields row, new or named by the id query value. The form shows its number, two
 * descriptions, four flags derived from linked document ids, a summary flag and the document group
 * of its linked document. Page_Load sets the group list SQL on every request and fills the form on
 * first load only. SubmitClicked validates in a fixed order, calls spAdtFieldsIns or
 * spAdtFieldsUpd with positional arguments, and returns to AdtFieldsView.aspx. The id field
 * decides between the two procedures.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_MngAdtFieldsEdit : DtMngPage
{
    /// <summary>
    /// Empty means insert; it is set from the query string in Page_Load, before the click handlers
    /// run.
    /// </summary>
    string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtNo.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        dtSrcDocGroups.SetSql(SQLDocGroups());

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];

            if (!IsPostBack)
            {
                // Filling on first load only keeps the posted edits from being overwritten.
                FillFormWithData();
            }
        }
    }

    // Forma -> duomenys
    protected void FillFormWithData()
    {
        if (id == "") return;

        // The inner join to Documents means that a row whose AdtPrgDocumentId has no matching
        // document returns nothing, and the form stays empty.
        DataTable tbl = DbServer.Main.GetDataTable(SQLMain(id));

        if (tbl.Rows.Count > 0)
        {
            txtNo.Text = tbl.Rows[0]["No"].ToString();
            txtDescription.Text = tbl.Rows[0]["Description"].ToString();
            txtGntDescription.Text = tbl.Rows[0]["GntDescription"].ToString();
            // Each of these four checkboxes is checked exactly when its document id column is not
            // null; the flag, not the id, is what gets saved.
            cbHasSmr.Checked = (tbl.Rows[0]["AdtPrgSmrDocumentId"] is DBNull ? 0 : 1) != 0;
            cbHasTrn.Checked = (tbl.Rows[0]["AcnTrnDocumentId"] is DBNull ? 0 : 1) != 0;
            cbHasAnlDt.Checked = (tbl.Rows[0]["AcnAnlDtDocumentId"] is DBNull ? 0 : 1) != 0;
            cbHasSlcClc.Checked = (tbl.Rows[0]["AcnSlcClcDocumentId"] is DBNull ? 0 : 1) != 0;
            // The group comes from the joined document row, not from AdtFields itself.
            ddlDocGroupId.SelectedValue = tbl.Rows[0]["DocGroupId"].ToString();
            cbRslSummary.Checked = ((bool)tbl.Rows[0]["RslSummary"]);
        }
    }

    // Išsaugoti
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            // This is an else-if chain, so only the first missing value is reported, in the order
            // number, description, GntDescription, group.
            bool erFound = false;

            if (txtNo.Text == "")
            {
                erFound = ShowMessage("Nenurodytas numeris.");
            }
            else if (txtDescription.Text == "")
            {
                erFound = ShowMessage("Nenurodytas pavadinimas.");
            }
            else if (txtGntDescription.Text == "")
            {
                erFound = ShowMessage("Nenurodytas pavadinimas kilmininko linksniu.");
            } else if (ddlDocGroupId.SelectedValue == "")
            {
                erFound = ShowMessage("Nenurodyta dokumentų grupė.");
            }

            if (!erFound)
            {
                if (id == "")
                {
                    // The checkboxes are sent as 1 or 0; the group value goes through SqlNumber
                    // inside SQLInsert.
                    DbServer.Main.Execute(SQLInsert(txtNo.Text, txtDescription.Text, txtGntDescription.Text, cbHasSmr.Checked ? "1" : "0", 
                        cbHasTrn.Checked ? "1" : "0", cbHasAnlDt.Checked ? "1" : "0", cbHasSlcClc.Checked ? "1" : "0", 
                        ddlDocGroupId.SelectedValue == "" ? "null" : ddlDocGroupId.SelectedValue, cbRslSummary.Checked ? "1" : "0"));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, txtNo.Text, txtDescription.Text, txtGntDescription.Text, cbHasSmr.Checked ? "1" : "0",
                        cbHasTrn.Checked ? "1" : "0", cbHasAnlDt.Checked ? "1" : "0", cbHasSlcClc.Checked ? "1" : "0",
                        ddlDocGroupId.SelectedValue == "" ? "null" : ddlDocGroupId.SelectedValue, cbRslSummary.Checked ? "1" : "0"));
                }

                Page.Response.Redirect("AdtFieldsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }

    // Atšaukti
    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("AdtFieldsView.aspx");
    }

    // Išvedamas pranešimas
    private bool ShowMessage(string msg)
    {
        // Returns true so the flag and the message are set in one assignment.
        myErrMsg.Text = msg;

        return true;
    }

    // Skaitinė reikšmė SQL sakiniui
    private static string SqlNumber(string value)
    {
        // Text that is not a number, such as "x" or an empty string, becomes null, while "3" stays
        // 3. The invariant culture is used, so "1.5" parses but "1,5" does not.
        decimal number;
        return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
            ? number.ToString(CultureInfo.InvariantCulture) : "null";
    }

    // SQL
    private string SQLMain(string id)
    {
        // Reads the row together with the DocGroupId of its linked document; id passes through
        // SqlNumber, so text that is not a number matches no row.
        return string.Format(@"
                    select T1.Id, T1.No, T1.Description, T1.GntDescription, T1.AdtPrgSmrDocumentId, T1.AcnTrnDocumentId, T1.AcnAnlDtDocumentId,
						T1.AcnSlcClcDocumentId, T1.RslSummary, T2.DocGroupId
                    from AdtFields T1
						join Documents T2 on T1.AdtPrgDocumentId = T2.Id
                    where T1.Id = {0}
                ", SqlNumber(id));
    }

    private string SQLDocGroups()
    {
        // Builds the group list recursively. ReqursiveNo is the dotted number path, and Sort pads
        // each level's No to three digits (root 1 with child 4 gives 001.004). The text shows the
        // path and the first 60 characters of Description, plus ... when it is longer. The blank
        // entry with Sort '0' comes before every padded key.
        return @"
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
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), Id), ReqursiveNo + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from DocGroupsTree
                order by Sort
            ";
    }

    private string SQLInsert(string no, string description, string gntDescription, string hasSmr, string hasTrn, string hasAnlDt, 
        string hasSlcClc, string docGroupId, string rslSummary)
    {
        // Positional arguments: number, description and GntDescription with their quotes doubled,
        // then the four flags, the group and the summary flag; their order is the order
        // spAdtFieldsIns receives them in.
        return string.Format(@"
                    execute spAdtFieldsIns {0}, '{1}', '{2}', {3}, {4}, {5}, {6}, {7}, {8}
                ", SqlNumber(no), description.Replace("'", "''"), gntDescription.Replace("'", "''"), hasSmr, hasTrn, hasAnlDt, hasSlcClc, SqlNumber(docGroupId), rslSummary);
    }

    private string SQLUpdate(string id, string no, string description, string gntDescription, string hasSmr, string hasTrn, string hasAnlDt,
        string hasSlcClc, string docGroupId, string rslSummary)
    {
        // Same as SQLInsert, with the record id as the first argument.
        return string.Format(@"
                    execute spAdtFieldsUpd {0}, {1}, '{2}', '{3}', {4}, {5}, {6}, {7}, {8}, {9}
                ", SqlNumber(id), SqlNumber(no), description.Replace("'", "''"), gntDescription.Replace("'", "''"), hasSmr, hasTrn, hasAnlDt, hasSlcClc, SqlNumber(docGroupId), rslSummary);
    }
}
