/*
 * Registers the document-file web service with the host page's script manager during
 * initialisation, so client script can get a proxy for it; page load does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using Newtonsoft.Json;
using Torbeto.Content.Storage;
using Torbeto.Utils;
using System.Net.Mime;
using LantaVio;

public partial class Dialogs_DocumentFiles : System.Web.UI.UserControl
{
    protected override void OnInit(EventArgs e)
    {
        // The cast throws InvalidCastException unless this control sits on an TorbetoPage.
        ScriptManager scriptManager = ((TorbetoPage)this.Page).ScriptManager;
        // Without a script manager, registration is skipped silently and no document-file service
        // proxy is emitted.
        if (scriptManager != null)
        {
            ServiceReference docServiceRef = new ServiceReference("~/Services/DocFileService.asmx");
            scriptManager.Services.Add(docServiceRef);
        }

        // The base call comes after registration and still raises the control's Init event.
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        
    }
}
