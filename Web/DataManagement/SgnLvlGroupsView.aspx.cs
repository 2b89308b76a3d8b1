/*
 * Lists SgnLvlGroups ordered by No and deletes a row through a stored procedure. The query is set
 * on every load. A delete rebinds the repeater, and failures are shown in the error cell.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;
using Torbeto.Domain;
using System.Web.Profile;

public partial class DataManagement_SgnLvlGroupsView : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        tdError.Visible = false;
        dtSrcSgnLvlGroups.SetSql(SQLMain());

    }
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));
            // Rebinding reruns the query set in Page_Load, so the deleted row disappears.
            rSgnLvlGroups.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLMain()
    {
        return @"
                select Id, No, Description, MinRate, MaxRate, RtIncrement
                from SgnLvlGroups
                order by No
            ";
    }
    private string SQLDelete(string id)
    {
        // int.Parse throws on a non-numeric id, and DeleteClicked shows that message.
        return string.Format(@"execute spSgnLvlGroupsDel {0}", int.Parse(id));
    }
   
}
