/*
 * Button subclass that sets its caption and the shared margin when constructed.
 */
using System.Windows.Forms;

namespace Optimum.Library
{
	public class Button : System.Windows.Forms.Button
	{
		public Button(string text)
		{
			this.Text = text;
			this.Margin = Metrics.Margin;
		}
	}
}
