/*
 * Declares a dialog user control whose empty page-load handler adds no server-side behaviour.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torbeto.BLL;
using Torbeto.BLL.Runtime;

public partial class Dialogs_AddCellComment : System.Web.UI.UserControl
{
    /// <summary>
    /// Left empty, so neither first loads nor postbacks run any code here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
    }
}
