/*
 * Master page for the data management pages: it turns off caching, highlights the navigation link
 * for the current page, and provides logout, the company-name text and the file-status query.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using LantaVio;
using Torbeto.Domain;

public partial class Master_DataManagement : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        this.Response.Cache.SetCacheability(HttpCacheability.NoCache);

        // The file name minus "Edit" or "View" picks the link: "UsersEdit.aspx" gives "Users" and
        // so looks up "hplUsers".
        string[] cPath = this.Page.AppRelativeVirtualPath.Split('/');
        string[] cFile = cPath[cPath.Length-1].Split('.');
   
        if (cFile[0].Contains("Edit"))
        {
            cFile[0] = cFile[0].Replace("Edit", "");
        }

        if (cFile[0].Contains("View"))
        {
            cFile[0] = cFile[0].Replace("View", "");
        }

        HyperLink currentPageHyperLink = this.FindControl("hpl" + cFile[0]) as HyperLink;

        // A page with no matching hyperlink is left without a highlight.
        if(currentPageHyperLink != null)
        {
             currentPageHyperLink.CssClass = "activePage";            
        }


    }
    
    protected void lnkBtnLogOut_Click(object sender, EventArgs e)
    {
        FormsAuthentication.SignOut();
        // Signs out and returns to the application's Default.aspx after login.
        Response.Redirect(FormsAuthentication.LoginUrl + string.Format("?ReturnUrl=%2f{0}%2fDefault.aspx", Request.ApplicationPath.Substring(1)));
    }

    protected string getAdtCmpName()
    {
        // Shows "(DEMO)" when UnHashLicence returns null.
        return Version.UnHashLicence() ?? "(DEMO)";
    }

    string SQLFile()
    {
        // Status 0, 1 and 2 map to text; other values give NULL.
        return DomainHelpers.Arguments(@"
				select '{0}' FileName,
					case Status when 0 then 'Ruošiama naudojimui' when 1 then 'Paruošta naudojimui' when 2 then 'Uždaryta' end Status, FileNo
				from Settings
			", DbServer.Main.DatabaseName);

    }
}
