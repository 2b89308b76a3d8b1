/*
 * Edit page for one CstBsnInfo row: it creates a new row when the query string has no id and
 * updates the row with that id otherwise. Page_Load reads the id on every request, because the id
 * field starts empty on each new page instance. It fills the controls from the database only on
 * the first request, so posted edits are not overwritten. SubmitClicked checks the form, turns the
 * values into SQL literals and runs an insert or update stored procedure built as text, then
 * returns to CstBsnInfoView.aspx; any exception is shown in tdError. The parent drop-down lists
 * only group rows, in tree order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LantaVio;

public class DataManagement_CstBsnInfoEdit : DtMngPage, IRequiresSessionState
{
    protected Label lblTitle;
    protected System.Web.UI.WebControls.DropDownList ddlParentId;
    protected TextBox txtNo;
    protected LantaVio.Extenders.FormatExtender feNo;
    protected TextBox txtDescription;
    protected CheckBox cbGroup;
    protected CheckBox cbMemorandum;
    protected Button btnSubmit;
    protected Button btnCancel;
    protected HtmlGenericControl tdError;
    protected SqlDataSource dtSrcDocGroupsParent;
    protected UpdatePanel updCstBsnInfo;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Hidden at the start of each request; ShowMessage and the catch in SubmitClicked make it
        // visible again when there is something to show.
        tdError.Visible = false;
        this.Form.DefaultFocus = txtNo.ClientID;  //set default focus
        this.Form.DefaultButton = btnSubmit.UniqueID; // set default button
        dtSrcDocGroupsParent.SetSql(SQLParent());

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            // Kept in the field so SubmitClicked, which runs after Page_Load on a postback, can
            // tell insert from update; without a query-string id it stays "" and the submit
            // inserts.
            id = Request.QueryString["id"];

            if (!IsPostBack)
            {
                // Only on the first request; on postbacks the controls keep what the user typed.
                FillFormWithData();
            }
        }
    }
    protected void FillFormWithData()
    {
        if (id != "")
        {
            System.Data.DataTable dt = LantaVio.DbServer.Main.GetDataTable(SQLMain(id));

            if (dt.Rows.Count > 0)
            {
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtDescription.Text = dt.Rows[0]["Description"].ToString();
                ddlParentId.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                // A NULL Memorandum reads as unchecked, while Group is cast directly and so must
                // not be NULL.
                cbMemorandum.Checked = !(dt.Rows[0]["Memorandum"] is System.DBNull) ? (bool)dt.Rows[0]["Memorandum"] : false;

                if (cbGroup.Checked)
                {
                    cbMemorandum.Enabled = false;
                }

                // Once a row exists it cannot switch between group and item; a loaded group also
                // keeps Memorandum disabled.
                cbGroup.Enabled = false;
            }
        }
    }

    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            bool isErr = false;


            // Both checks run; when both fields are empty the number message, written last, is the
            // one shown.
            if (txtDescription.Text == "")
                isErr = ShowMessage("Nenurodytas pavadinimas.");
            if (txtNo.Text == "")
                isErr = ShowMessage("Nenurodytas numeris.");

            string memorandum;
            if (cbGroup.Checked)
            {
                // Groups store Memorandum as NULL: the word null is spliced unquoted into the
                // procedure call.
                memorandum = "null";
            }
            else
            {
                memorandum = cbMemorandum.Checked ? "1" : "0";
            }


            if (!isErr)
            {
                if (id == "")
                {
                    LantaVio.DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, 
                                                                    txtNo.Text, cbGroup.Checked ? "1" : "0", 
                                                                    txtDescription.Text, memorandum));
                }
                else
                {
                    LantaVio.DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, 
                                                                    txtNo.Text, cbGroup.Checked ? "1" : "0",
                                                                    txtDescription.Text, memorandum));
                }
                Page.Response.Redirect("CstBsnInfoView.aspx");
            }

        }
        catch (Exception msg)
        {
            tdError.Visible = true;
            tdError.InnerText = msg.Message;
        }
    }
    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("CstBsnInfoView.aspx");
    }
    /// <summary>
    /// Keeps Memorandum unavailable while Group is ticked, matching the NULL that SubmitClicked
    /// stores for groups.
    /// </summary>
    protected void cbGroup_CheckedChanged(object sender, EventArgs e)
    {
        if ((sender as CheckBox).Checked)
        {
            cbMemorandum.Enabled = false;
        }
        else
        {
            cbMemorandum.Enabled = true;
        }
    }

    /// <summary>
    /// Always returns true so callers can write isErr = ShowMessage(...).
    /// </summary>
    private bool ShowMessage(string msg)
    {
        tdError.Visible = true;
        tdError.InnerText = msg;

        return true;
    }
    private string id = "";
    /// <summary>
    /// long.Parse rejects a non-numeric id with a FormatException before any SQL is built.
    /// </summary>
    private string SQLMain(string id)
    {
        return string.Format(@"
                    select Id, ParentId, No, [Group], Description, Memorandum
                    from CstBsnInfo
                    where Id = {0}
                ", long.Parse(id));
    }
    /// <summary>
    /// Recursive CTE: roots have no ParentId, and each child joins its parent's row. Sort zero-pads
    /// every No to three digits and appends it to the parent's Sort, so parent 7 with child 12
    /// gives '007.012' and siblings sort numerically. ReqNo joins only the direct parent's No and
    /// the row's own No, e.g. '7.12'. A blank row with Sort '0' allows no parent; only group rows
    /// are offered, with descriptions cut to 60 characters plus '...'.
    /// </summary>
    private string SQLParent()
    {
        return @"
               with CstBsnInfoTree (Id, ParentId, ReqNo, No,[Group], Description, Indent, Level, Sort)
                as
                (	
	                select Id, ParentId, convert(varchar(max), No) as ReqNo, No,[Group], Description, 0 Indent, 0 as Level, 
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	                from CstBsnInfo
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, convert(varchar(max), T2.No) + '.' + convert(varchar(max), T1.No), T1.No, T1.[Group], T1.Description, 0 Indent, T2.Level + 1,
	                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from CstBsnInfo as T1
		                inner join CstBsnInfoTree as T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort


                union all


                select convert(varchar(max), Id), ReqNo + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from CstBsnInfoTree
                where [Group] = 1
                order by Sort
            ";
    }
    /// <summary>
    /// An empty parent becomes unquoted null; parent and number are parsed, so non-numeric text
    /// throws and is shown by SubmitClicked's catch. Quotes in the description are doubled, so it's
    /// becomes 'it''s'.
    /// </summary>
    private string SQLInsert(string parentId, string no, string group, string description, string memorandum)
    {
        return string.Format(@"
                    execute spCstBsnInfoIns {0}, {1}, {2}, '{3}', {4}
                ", parentId == "" ? "null" : long.Parse(parentId).ToString(), int.Parse(no), group, description.Replace("'", "''"), memorandum);
    }
    /// <summary>
    /// Same conversions as SQLInsert, with the record id parsed and placed first.
    /// </summary>
    private string SQLUpdate(string id, string parentId, string no, string group, string description, string memorandum)
    {
        return string.Format(@"
                    execute spCstBsnInfoUpd {0}, {1}, {2}, {3}, '{4}', {5}
                ", long.Parse(id), parentId == "" ? "null" : long.Parse(parentId).ToString(), int.Parse(no), group, description.Replace("'", "''"), memorandum);
    }
}
