/*
 * User control code-behind with an empty Page_Load, adding no behavior.
 */
using System;

public partial class Dialogs_AddCellComment : System.Web.UI.UserControl
{
  protected void Page_Load(object sender, EventArgs e)
  {

  }
}
