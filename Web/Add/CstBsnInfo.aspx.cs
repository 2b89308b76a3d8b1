/*
 * On load, the page only tells its master page to hide its older interface parts.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Torbeto.Domain;
using Torbeto.Domain.Types;
using Torbeto.Service;
using ASP;
using LantaVio;
using System.Web.Profile;

public partial class CstBsnInfo : AddPage
{

    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)Master).HideOldStuff();
    }
}
