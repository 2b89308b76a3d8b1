using System;
using System.Web.UI;
using LantaVio;

public partial class Dialogs_DocumentFiles : UserControl
{
    /// <summary>
    /// Registers the document files web service during Init so its script proxy is emitted for
    /// client calls.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // The cast throws unless the host page is an TorbetoPage; a null ScriptManager skips
        // registration silently.
        ScriptManager scriptManager = ((TorbetoPage)Page).ScriptManager;
        if (scriptManager != null)
        {
            scriptManager.Services.Add(new ServiceReference("~/Services/DocFileService.asmx"));
        }
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
