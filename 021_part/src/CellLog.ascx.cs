/*
 * Registers the log web service with the page's ScriptManager during initialization, which gives
 * client script a proxy for calling it.
 */
using System;

public partial class Dialogs_CellLog : System.Web.UI.UserControl
{
    protected override void OnInit(EventArgs e)
    {
        // The cast throws if the hosting page isn't a TorbetoPage.
        System.Web.UI.ScriptManager s = ((LantaVio.TorbetoPage)this.Page).ScriptManager;
        if (s != null)
        {
            System.Web.UI.ServiceReference r = new System.Web.UI.ServiceReference("~/Services/LogService.asmx");
            s.Services.Add(r);
        }
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
