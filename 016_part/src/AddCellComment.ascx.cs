/*
 * User control code-behind with no server-side logic; its Page_Load handler does nothing.
 */
using System;
using System.Web.UI;

public partial class Dialogs_AddCellComment : UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
