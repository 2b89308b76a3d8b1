/*
 * Calls HideOldStuff on the master page, cast to Master_MasterPage, on every request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class PsbDoAdtEstimations : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)Master).HideOldStuff();
    }
}
