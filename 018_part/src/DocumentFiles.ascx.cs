using System;
using System.Web.UI;
using LantaVio;

public partial class Dialogs_DocumentFiles : System.Web.UI.UserControl
{
  protected override void OnInit(EventArgs e)
  {
    // The host page must be an TorbetoPage, or this cast throws.
    TorbetoScriptManager sm = ((TorbetoPage)Page).ScriptManager;
    // Without a script manager, no proxy for the file service is registered.
    if (sm != null)
    {
      ServiceReference sr = new
          ServiceReference("~/Services/DocFileService.asmx");

      sm.Services.Add(sr);
    }
    
    base.OnInit(e);
  }

  protected void Page_Load(object sender, EventArgs e)
  {

  }
}
