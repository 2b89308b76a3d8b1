/*
 * A left-aligned grid column for values drawn from a fixed list of option strings.
 */
namespace Optimum.Library {
	using System;
	using System.Linq;
	using System.Windows.Forms;

	public abstract class OptionGridColumn : GridColumn {
		private string[] options;

		public string[] Options {
			get {
				return options;
			}
		}

		public OptionGridColumn(string headerText, string optionIndexColumnName, string[] options)
			: base(headerText, optionIndexColumnName, options.Max(x => x.Length), HorizontalAlignment.Left) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			this.options = options;
			// User widths are saved per concrete column class.
			CustomWidthKey = GetType().FullName;
		}

	}

}
