/*
 * The page's only work is on each load, when it casts its master page and calls HideOldStuff on
 * it.
 */
using System;
using Torbeto.Service;
using System.Web.UI;
using Torbeto.Repository;
using System.Web.UI.WebControls;
using Torbeto.Domain;
using Torbeto.Domain.Types;
using ASP;
using log4net;
using LantaVio;
using System.Web.Profile;

public partial class RskCalculations : AddPage
{
	#region Properties


	#endregion
		
	#region Methods

    /// <summary>
    /// The cast fails at runtime if this page is given any other kind of master page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)Master).HideOldStuff();
    }

	#endregion

}
