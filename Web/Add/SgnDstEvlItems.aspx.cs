/*
 * Calls the master page's HideOldStuff on every load and does nothing else.
 */
using System;
using System.Web.UI.WebControls;
using LantaVio;

public partial class SgnDstEvlItems : AddPage 
{
    protected void Page_Load(object sender, EventArgs e)
    {
        (Master as Master_MasterPage).HideOldStuff();
    }
}
