/*
 * Redirects at once: to the content page when UserId is non-empty, otherwise to login, and returns
 * false for both base-page hooks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class _Default : LantaVio.TorbetoPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (UserId != "") {
            Response.Redirect("~/Add/Content.aspx");
        } else {
            Response.Redirect("~/Login/Login.aspx");
        }
    }

    protected override bool NeedControls()
    {
        return false;
    }

    protected override bool NeedServiceLink()
    {
        return false;
    }
}
