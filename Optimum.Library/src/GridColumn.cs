/*
 * A text grid column whose width comes from a character count, an optional saved user width and
 * the width of its header words. Its header text can carry a unit line below the title. Setting
 * HeaderText, Length or CustomWidthKey recomputes Width.
 */
namespace Optimum.Library {
	using System;
	using System.Linq;
	using System.Windows.Forms;

	public class GridColumn : DataGridViewTextBoxColumn {
		public const int PaddingCorrectionMinLength = 3;
		public const int PaddingCorrectionWidth = 8;
		private string headerText;
		private string measure;
		private int length;
		private string customWidthKey;
		private string backColorColumnName;

		/// <summary>
		/// Name and DataPropertyName both set the same two base values, so the column always binds
		/// to the data field it is named after.
		/// </summary>
		public new string Name {
			get {
				return base.Name;
			}
			private set {
				if (!value.HasValue()) {
					throw new ArgumentNullException("value");
				}
				base.Name = value;
				base.DataPropertyName = value;
			}
		}

		public new string DataPropertyName {
			get {
				return base.DataPropertyName;
			}
			private set {
				if (!value.HasValue()) {
					throw new ArgumentNullException("value");
				}
				base.Name = value;
				base.DataPropertyName = value;
			}
		}

		public string HeaderText {
			get {
				return headerText;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				// Keeps the title without the unit; the base header holds the shown text.
				headerText = value;
				UpdateHeaderText();
				UpdateWidth();
			}
		}

		public string Measure {
			get {
				return measure;
			}
			set {
				measure = value;
				UpdateHeaderText();
			}
		}

		public int Length {
			get {
				return length;
			}
			set {
				if (value <= 0) {
					throw new ArgumentException("value <= 0");
				}
				length = value;
				UpdateWidth();
			}
		}

		public string CustomWidthKey {
			get {
				return customWidthKey;
			}
			set {
				customWidthKey = value;
				UpdateWidth();
			}
		}

		public string BackColorColumnName {
			get {
				return backColorColumnName;
			}
			set {
				backColorColumnName = value;
			}
		}

		public GridColumn(string headerText, string columnName, int length, HorizontalAlignment alignment) {
			if (headerText == null) {
				throw new ArgumentNullException("headerText");
			}
			Name = columnName;
			Length = length;
			HeaderText = headerText;
			// Headers are always centered and sorting is turned off; only the cell alignment
			// follows the argument.
			HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			SortMode = DataGridViewColumnSortMode.NotSortable;
			switch (alignment) {
				case HorizontalAlignment.Left:
					DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
					break;
				case HorizontalAlignment.Right:
					DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
					break;
				case HorizontalAlignment.Center:
					DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
					break;
			}
		}

		private void UpdateHeaderText() {
			if (measure.HasValue()) {
				// A title "Price" with unit "EUR" shows as "Price" above "(EUR)" on two lines.
				base.HeaderText = "{0}\n({1})".Arguments(headerText, measure);
			}
			else {
				base.HeaderText = headerText;
			}
		}

		private void UpdateWidth() {
			// Short columns of up to 3 characters get 8 extra pixels for cell padding: length 3
			// gives the preferred width plus 8, length 4 the preferred width alone.
			var result = Length > PaddingCorrectionMinLength ? 
			             Metrics.GetPreferredTextBoxWidth(length) : 
			             Metrics.GetPreferredTextBoxWidth(length) + PaddingCorrectionWidth;
			int userWidth;
			// A positive whole number stored in the user registry under CustomWidthKey replaces
			// the computed width; a missing, non-numeric, zero or negative value is ignored.
			if (CustomWidthKey.HasValue()
			    && int.TryParse(
				    "Software\\Optimum\\ResizedColumns".GetUserRegistryValue(CustomWidthKey), out userWidth)
			    && userWidth > 0) {
				result = userWidth;
			}
			int headerWidth;
			if (headerText.HasValue()) {
				// The header may wrap at spaces and line breaks, so only its widest word must fit,
				// plus 8 pixels. This uses the title without the unit.
				headerWidth = headerText
					.Split(new[] {' ', '\n'})
					.Max(x => Metrics.GetTextSize(x, Control.DefaultFont).Width)
					+ PaddingCorrectionWidth;
			}
			else {
				headerWidth = 0;
			}
			// Even a saved user width never makes the column narrower than that widest word.
			Width = Math.Max(result, headerWidth);
		}

	}

}
