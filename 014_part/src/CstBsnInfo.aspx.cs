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
    protected DefaultProfile Profile { get { return Context.Profile as DefaultProfile; } }
    protected global_asax ApplicationInstance { get { return Context.ApplicationInstance as global_asax; } }

    /// <summary>
    /// The master page is asked to hide its older elements on every request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)Master).HideOldStuff();
    }
}
