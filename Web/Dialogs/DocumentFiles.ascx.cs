using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using LantaVio;

public partial class Dialogs_DocumentFiles : System.Web.UI.UserControl
{
    /// <summary>
    /// Registers the document file web service during init so the page's ScriptManager emits its
    /// browser proxy. The cast assumes the hosting page is an TorbetoPage and throws otherwise.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // Use the ScriptManager reference from the page.
        ScriptManager current = ((TorbetoPage)this.Page).ScriptManager;

        // Create a new ServiceReference object with DocFileService.
        ServiceReference servref = new ServiceReference("~/Services/DocFileService.asmx");

        // Add the service reference to the ScriptManager.
        if (current != null)
            current.Services.Add(servref);
        // A null ScriptManager skips registration silently, leaving browser scripts without the
        // DocFileService proxy.
        base.OnInit(e);
    }
    protected void Page_Load(object sender, EventArgs e)
    {

    }

}
