/*
 * Time-of-day editor built on TextBox with a nullable DateTime value that keeps only hours and
 * minutes. While the box has focus it shows the culture's short time pattern, and otherwise it
 * shows DisplayFormat. Text typed by the user is parsed when Value is read or on validation. The
 * Up and Down keys step the time. It raises its own ValueChanged and ValueModified events, which
 * are separate from the base class's events of the same name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Optimum.Library
{
	public class TimeBox : TextBox
	{
		private DateTime? _value;
		private DateTime? storedValue;
		private string editingFormat;
		private string displayFormat;
		private bool editing;

		public new DateTime? Value
		{
			get
			{
				// Reading Value commits pending typed text, because Modified marks user edits not
				// yet parsed.
				if(Modified) Value = ParseText();
				return _value;
			}
			set
			{
				DateTime? oldValue = _value;
				// Captured first because assigning Text clears the Modified flag.
				bool modified = Modified;

				if(value.HasValue)
				{
					// Pins the date to 1 Jan 1900 and drops seconds: 14:37:52 becomes 14:37, and
					// stepping 23:59 by one minute wraps to 00:00.
					_value = new DateTime(1900, 1, 1).AddHours(value.Value.Hour).AddMinutes(value.Value.Minute);

					if(editing)
						Text = _value.Value.ToString(editingFormat);
					else
						Text = _value.Value.ToString(DisplayFormat);
				}
				else
				{
					_value = null;
					Text = "";
				}

				if(_value != oldValue)
				{
					if(ValueChanged != null)
						ValueChanged(this, new EventArgs());

					if(modified && ValueModified != null)
						ValueModified(this, new EventArgs());
				}
			}
		}

		public override string SqlValue
		{
			get { return Value.ToSql(); }
		}
		public override string ReportValue
		{
			get { return Value.ToReport(); }
		}

		public override bool HasValue
		{
			get { return Value.HasValue; }
		}

		public string DisplayFormat
		{
			get { return displayFormat.HasValue() ? displayFormat : editingFormat; }
			set
			{
				displayFormat = value;
				// Reassigning Value re-renders the text in the new format.
				Value = Value;
			}
		}

		public new event EventHandler ValueChanged;
		public new event EventHandler ValueModified;

		/// <summary>
		/// Sized for 4 characters.
		/// </summary>
		public TimeBox() : base(4)
		{
			editingFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
		}

		protected override void OnEnter(EventArgs e)
		{
			try
			{
				base.OnEnter(e);
				if(this.ReadOnly) return;

				editing = true;
				Value = Value;
				this.SelectionStart = 0;
				this.SelectionLength = this.Text.Length;
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			try
			{
				// Unparsable text becomes null and clears the value rather than failing. Only an
				// exception cancels validation and keeps focus.
				if(!this.ReadOnly) Value = ParseText();
				base.OnValidating(e);
			}
			catch(Exception error)
			{
				e.Cancel = true;
				error.ShowError();
			}
		}
		protected override void OnValidated(EventArgs e)
		{
			try
			{
				base.OnValidated(e);
				if(this.ReadOnly) return;

				editing = false;
				Value = Value;
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			try
			{
				base.OnKeyDown(e);
				// Alt combinations are left to the base drop-down handling.
				if(this.ReadOnly || e.Alt || (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)) return;

				this.Modified = true;

				// Default base of 08:00 when empty: Up steps from it, giving 08:01, 08:10 or
				// 09:00, and Down sets exactly 08:00.
				DateTime oldValue = DateTime.Today.AddHours(8);

				if(e.KeyCode == Keys.Up)
				{
					switch(e.Modifiers)
					{
						case Keys.Shift | Keys.Control: Value = HasValue ? Value.Value.AddHours(1) : oldValue.AddHours(1); break;
						case Keys.Control: Value = HasValue ? Value.Value.AddMinutes(10) : oldValue.AddMinutes(10); break;
						default: Value = HasValue ? Value.Value.AddMinutes(1) : oldValue.AddMinutes(1); break;
					}

					this.SelectionStart = 0;
				}
				else
				{
					switch(e.Modifiers)
					{
						case Keys.Shift | Keys.Control: Value = HasValue ? Value.Value.AddHours(-1) : oldValue; break;
						case Keys.Control: Value = HasValue ? Value.Value.AddMinutes(-10) : oldValue; break;
						default: Value = HasValue ? Value.Value.AddMinutes(-1) : oldValue; break;
					}

					this.SelectionStart = this.Text.Length;
				}
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		public override void StoreValue()
		{
			storedValue = Value;
			storedEnabled = this.Enabled;
		}
		public override void RestoreValue()
		{
			Value = storedValue;
			this.Enabled = storedEnabled;
		}
		public override void ClearValue()
		{
			Value = null;
		}

		private DateTime? ParseText()
		{
			DateTime date;

			// Parsed with the current culture; the setter then discards any date part.
			if(DateTime.TryParse(this.Text, out date)) return date;

			return null;
		}
	}
}
