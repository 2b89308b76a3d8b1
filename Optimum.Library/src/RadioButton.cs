/*
 * A radio button that takes its caption and the library's standard margin.
 */
namespace Optimum.Library {
	using System.Windows.Forms;

	public class RadioButton : System.Windows.Forms.RadioButton {

		public RadioButton(string text) {
			Text = text;
			// Doubles the right margin to widen the gap to the next control.
			Margin = Metrics.Margin + new Padding(0, 0, Metrics.Margin.Right, 0);
		}

	}

}
