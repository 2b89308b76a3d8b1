using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using LantaVio;

public partial class Dialogs_CellLog : System.Web.UI.UserControl
{
    /// <summary>
    /// Adds LogService to the page's ScriptManager during init so browser scripts get a proxy for
    /// the cell log. The cast throws unless the host page is an TorbetoPage.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // Use the ScriptManager reference from the page.
        ScriptManager current = ((TorbetoPage)this.Page).ScriptManager;

        // Create a new ServiceReference object with LogService.
        ServiceReference servref = new ServiceReference("~/Services/LogService.asmx");

        // Add the service reference to the ScriptManager.
        if (current != null)
            current.Services.Add(servref);
        // When ScriptManager is null, no proxy is registered and log calls from scripts fail.
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }

}
