/*
 * Lists, adds and deletes CnsDtLines rows for the CnsDtTypeId taken from the query string.
 * Page_Load points the data source at the filtered select and hooks the repeater's command event.
 * The Delete command and the new-line button each run one SQL statement through DbServer.Main and
 * then rebind the repeater.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class CnsData : AddPage
{
    private const int actionsColNo = 5;
    private const int deleteBtnNo = 0;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request, postbacks included, so the select always follows the current query
        // string.
        this.dtSrcCnsDtLines.SetSql(SQLMain());
        this.myErrMsg.Text = "";
        // Wired on every request because handlers added in code do not survive a postback; ASP.NET
        // raises the command event after Page_Load, so it still fires.
        this.grdCnsDtLines.ItemCommand += new RepeaterCommandEventHandler(grdCnsDtLines_ItemCommand);
    }

    private void grdCnsDtLines_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            // CommandArgument carries the Id of the row whose button was pressed.
            DbServer.Main.Execute(SQLDeleteRow(e.CommandArgument.ToString()));
            this.grdCnsDtLines.DataBind();
        }
    }

    protected void newLine_Click(object sender, EventArgs e)
    {
        try
        {
            // Only CnsDtTypeId is given, so every other column is left out of the insert.
            DbServer.Main.Execute(SQLInsert());
        }
        catch (Exception ex)
        {
            this.myErrMsg.Text = ex.Message;
        }
        finally
        {
            // Rebinding in finally refreshes the list whether or not the insert failed.
            this.grdCnsDtLines.DataBind();
        }
    }

    private string SQLMain()
    {
        return String.Format(@"
                    select Id, Date, Comment, NoTitle, Note, CnsDtTypeId
                    from CnsDtLines
                    where CnsDtTypeId = {0}
                ", this.Page.Request.QueryString["CnsDtTypeId"].ToSql());
    }
    private string SQLInsert()
    {
        return String.Format(@"
                    insert into CnsDtLines(CnsDtTypeId) values ({0})
                ", this.Page.Request.QueryString["CnsDtTypeId"].ToSql());
    }

    private string SQLDeleteRow(string id)
    {
        return String.Format(@"delete CnsDtLines where Id = {0}", id.ToSql());
    }
}
