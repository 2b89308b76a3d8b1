/*
 * Page derived from AddPage whose only work, on every load, is calling HideOldStuff on its
 * Master_MasterPage.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;


public partial class Add_Questionaries : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)Master).HideOldStuff();
    }
}
