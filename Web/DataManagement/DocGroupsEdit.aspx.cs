/*
 * Edits one DocGroups row, new or chosen by the id query value, with a number, a description and
 * an optional parent picked from the whole group tree. Page_Load sets the parent list SQL on every
 * request, and fills the form only on the first request for an existing row. SubmitClicked
 * validates the form, calls the insert or update procedure and returns to DocGroupsView.aspx. The
 * id field set in Page_Load decides which procedure runs.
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

public partial class DataManagement_DocGroupsEdit : DtMngPage
{
    /// <summary>
    /// Empty means insert; it is assigned from the query string on every request, before the click
    /// handlers run.
    /// </summary>
    string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtNo.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        dtSrcDocGroupsParent.SetSql(SQLDocParent());

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];

            // Filling only on first load keeps the user's edits on postback.
            if (!IsPostBack)
            {
                FillFormWithData();
            }
        }
    }

    // Forma -> duomenys
    protected void FillFormWithData()
    {
        if (id == "") return;

        // A non-numeric id becomes null in the where clause, so no row is returned and the
        // controls stay empty.
        DataTable tbl = DbServer.Main.GetDataTable(SQLMain(id));

        if (tbl.Rows.Count > 0)
        {
            txtNo.Text = tbl.Rows[0]["No"].ToString();
            txtDescription.Text = tbl.Rows[0]["Description"].ToString();
            // A null ParentId converts to an empty string, which selects the blank top entry of
            // the parent list.
            ddlParentId.SelectedValue = tbl.Rows[0]["ParentId"].ToString();
        }
    }

    // Išsaugoti
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            // Both checks always run. The label keeps the last message, so a missing number is
            // reported over a missing description, and either failure blocks saving.
            bool erFound = false;

            if (txtDescription.Text == "")
            {
                erFound = ShowMessage("Nenurodytas pavadinimas.");
            }

            if (txtNo.Text == "")
            {
                erFound = ShowMessage("Nenurodytas numeris.");
            }

            if (!erFound)
            {
                // Any failure of the procedure call falls to the catch block and is shown in the
                // same label as the validation messages.
                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, txtNo.Text, txtDescription.Text));
                }

                Page.Response.Redirect("DocGroupsView.aspx");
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
        Page.Response.Redirect("DocGroupsView.aspx");
    }

    // Išvedamas pranešimas
    private bool ShowMessage(string msg)
    {
        // Returns true so the caller sets the flag and the message in one step.
        myErrMsg.Text = msg;

        return true;
    }

    // Skaitinė reikšmė SQL sakiniui
    private static string SqlNumber(string value)
    {
        // Parses with the invariant culture into a numeric literal, or gives null: "7" gives 7 and
        // "" gives null, which is how an empty parent selection reaches the procedures.
        decimal number;
        return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
            ? number.ToString(CultureInfo.InvariantCulture) : "null";
    }

    // SQL
    private string SQLMain(string id)
    {
        // Walks the group tree from the roots to build a dotted number path (ReqNo, for example
        // 2.5) and a sort key of parts padded to three digits (002.005), then keeps only the
        // requested row.
        return string.Format(@"
                    with DocGroupsTmp (Id, ParentId, ReqNo, No, Description, Sort)
                    as
                    (
	                    select Id, ParentId, convert(varchar(max), No) as ReqNo, No, Description,
		                    convert(varchar (100), replicate('0', 3 - len(convert(varchar(100), No))) + convert(varchar (100), No)) as Sort
	                    from DocGroups
	                    where ParentId is null

	                    union all
                    	
	                    select T1.Id, T1.ParentId, convert(varchar(max),T2.ReqNo) + '.' + convert(varchar(max),T1.No), T1.No, T1.Description,
		                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from DocGroups as T1
		                    inner join DocGroupsTmp as T2 on T2.Id = T1.ParentId
                    )
                    select Id, ParentId, ReqNo, No, Description,
                    (select count(*) from DocGroups where DocGroupsTmp.Id = DocGroups.ParentId or DocGroupsTmp.ParentId is null  ) as InGroup
                    from DocGroupsTmp
                    where Id = {0}
                    order by Sort
                ", SqlNumber(id));
    }

    /// <summary>
    /// Parent list: the No column is replaced by the dotted path, and the text is that path plus
    /// the first 60 characters of the description, with ... when it is longer. The blank entry's
    /// Sort '0' comes before padded keys such as 001 because it is their prefix.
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

    private string SQLInsert(string parentId, string no, string description)
    {
        // Arguments are positional: parent, number, then the description with its single quotes
        // doubled.
        return string.Format(@"
                    execute spDocGroupsIns {0}, {1}, '{2}'
                ", SqlNumber(parentId), SqlNumber(no), description.Replace("'", "''"));
    }

    private string SQLUpdate(string id, string parentId, string no, string description)
    {
        // Same order as the insert, with the record id first.
        return string.Format(@"
                    execute spDocGroupsUpd {0}, {1}, {2}, '{3}'
                ", SqlNumber(id), SqlNumber(parentId), SqlNumber(no), description.Replace("'", "''"));
    }
}
