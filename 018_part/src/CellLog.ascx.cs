using System;
using System.Data.SqlClient;
using LantaVio;

public partial class Dialogs_CellLog : System.Web.UI.UserControl
{
  /// <summary>
  /// Registers the log web service with the page's script manager so the dialog's client script
  /// gets a proxy for it.
  /// </summary>
  protected override void OnInit(EventArgs e)
  {
    // The cast throws if the host page is not an TorbetoPage.
    TorbetoScriptManager sm = ((TorbetoPage)Page).ScriptManager;
    if (sm != null)
    {
      System.Web.UI.ServiceReference sr = new
          System.Web.UI.ServiceReference("~/Services/LogService.asmx");

      sm.Services.Add(sr);
    }

    base.OnInit(e);
  }

  protected void Page_Load(object sender, EventArgs e)
  {

  }
}
