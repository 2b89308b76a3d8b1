/*
 * User control code-behind with no server-side logic; its Page_Load is empty.
 */
using System;

public partial class Dialogs_CellComments : System.Web.UI.UserControl
{
	protected void Page_Load(object sender, EventArgs e)
	{

	}
}
