using System.Web.UI;

// The client scripts the controls register through ScriptManager.
[assembly: WebResource("LantaVio.Common.Common.js", "text/javascript")]
[assembly: WebResource("LantaVio.Cell.CellEditor.js", "text/javascript")]
[assembly: WebResource("LantaVio.Cell.CellEngine.js", "text/javascript")]
[assembly: WebResource("LantaVio.Extenders.Format.FormatBehavior.js", "text/javascript")]
[assembly: WebResource("LantaVio.Extenders.MutuallyExclusiveTextBox.MutuallyExclusiveTextBoxBehavior.js", "text/javascript")]
