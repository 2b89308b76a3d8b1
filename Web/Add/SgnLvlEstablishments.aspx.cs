/*
 * Hides the master page's older elements whenever the page loads.
 */
using System;

public partial class SgnLvlEstablishments : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)this.Master).HideOldStuff();
    }
}
