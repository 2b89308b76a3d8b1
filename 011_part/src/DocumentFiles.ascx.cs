using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using LantaVio;
using ASP;

public class Dialogs_DocumentFiles : System.Web.UI.UserControl
{
    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new global_asax ApplicationInstance { get { return (global_asax)Context.ApplicationInstance; } }

    protected override void OnInit(EventArgs e)
    {
        // The cast throws InvalidCastException if a page other than TorbetoPage hosts this control;
        // with no script manager, registration is skipped.
        ScriptManager s = ((TorbetoPage)Page).ScriptManager;
        if (s != null)
        {
            // Registering during init lets client script on this dialog call the document file
            // service.
            ServiceReference torbetoServiceRef = new ServiceReference("~/Services/DocFileService.asmx");
            s.Services.Add(torbetoServiceRef);
        }
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
