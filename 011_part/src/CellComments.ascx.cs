/*
 * User control code-behind whose only members are typed views of the current profile and
 * application instance; Page_Load is empty.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using LantaVio;
using ASP;

public class Dialogs_CellComments : System.Web.UI.UserControl
{
    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    /// <summary>
    /// The cast throws if the running application class is not global_asax.
    /// </summary>
    protected new global_asax ApplicationInstance { get { return (global_asax)Context.ApplicationInstance; } }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
