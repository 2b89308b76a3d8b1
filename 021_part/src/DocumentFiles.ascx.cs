using System;

public partial class Dialogs_DocumentFiles : System.Web.UI.UserControl
{
    /// <summary>
    /// Adds the document file service to the page's script manager so browser scripts can call it;
    /// runs in OnInit, before the page renders its script references.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // The cast throws if the hosting page is not an TorbetoPage.
        System.Web.UI.ScriptManager s = ((LantaVio.TorbetoPage)this.Page).ScriptManager;
        if (s != null)
        {
            System.Web.UI.ServiceReference r = new System.Web.UI.ServiceReference("~/Services/DocFileService.asmx");
            s.Services.Add(r);
        }
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
