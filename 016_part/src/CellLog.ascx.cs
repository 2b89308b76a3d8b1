using System;
using System.Web.UI;
using LantaVio;

public partial class Dialogs_CellLog : UserControl
{
    /// <summary>
    /// Registers the log web service during Init so the script proxy exists before client script
    /// calls it.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // The cast throws if the hosting page is not an TorbetoPage, so this dialog must only be
        // placed on such pages.
        ScriptManager scriptManager = ((TorbetoPage)Page).ScriptManager;
        if (scriptManager != null)
        {
            scriptManager.Services.Add(new ServiceReference("~/Services/LogService.asmx"));
        }
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
