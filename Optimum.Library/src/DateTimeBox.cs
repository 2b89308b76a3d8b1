/*
 * A composite date-and-time editor that places a date box and a time box side by side and keeps
 * one nullable DateTime in step with them. Edits in either child go through one handler that
 * merges the date part of the date box with the hour and minute of the time box, stores the result
 * through Value and then raises ValueModified. Value pushes each assignment down to both children
 * and raises ValueChanged only when the stored value actually differs. StoreValue and RestoreValue
 * save and bring back the value and enabled state as a pair.
 */
using System;
using System.Windows.Forms;

namespace Optimum.Library {
	public class DateTimeBox : Panel, IEditor {

		private DateTime? _value;
		private DateBox date;
		private TimeBox time;

		public virtual bool HasValue {
			get { return this.Value.HasValue; }
		}
		public DateTime? Value {
			get { return _value; }
			// The same value goes to both children, so each can show its own part of it;
			// ValueChanged fires only on a real change, so assigning the current value again stays
			// silent.
			set {
				DateTime? oldValue = _value;
				_value = value.HasValue ? value.Value : (DateTime?)null;
				date.Value = value;
				time.Value = value;
				if (_value != oldValue && ValueChanged != null) ValueChanged(this, new EventArgs());
			}
		}
		public string SqlValue {
			get { return Value.ToSql(); }
		}
		public string ReportValue {
			get { return Value.ToReport(); }
		}
		public string ReportParameterValue {
			// Built from the children's display text rather than from Value, joined by a single
			// space.
			get { return ExtensionMethods.Arguments("{0} {1}", this.date.Text, this.time.Text); }
		}
		public bool Optional {
			get { return date.Optional; }
			set { date.Optional = time.Optional = value; }
		}
		public bool ReadOnly {
			get { return date.ReadOnly; }
			set {
				date.ReadOnly = time.ReadOnly = value;
				if (ReadOnlyChanged != null) ReadOnlyChanged(this, new EventArgs());
			}
		}
		public bool Compact {
			get { return date.Compact; }
			set {
				date.Compact = time.Compact = value;
				if (CompactChanged != null) CompactChanged(this, new EventArgs());
			}
		}
		public virtual string CustomValidationMessage {
			get { return null; }
		}
		public event EventHandler ReadOnlyChanged;
		public event EventHandler CompactChanged;
		public event EventHandler ValueChanged;
		public event EventHandler ValueModified;

		/// <summary>
		/// The date box has no margin and the time box has a left margin of Metrics.EmSize50, which
		/// keeps a gap between the two. Both children feed the same ValueModified handler.
		/// </summary>
		public DateTimeBox()
			: base(new HLayoutEngine()) {
			this.Margin = Metrics.Margin;
			date = new DateBox();
			date.Margin = Padding.Empty;
			date.ValueModified += dateTime_ValueModified;
			this.Controls.Add(date);
			time = new TimeBox();
			time.Margin = new Padding(Metrics.EmSize50, 0, 0, 0);
			time.ValueModified += dateTime_ValueModified;
			this.Controls.Add(time);
		}
		protected override void OnEnabledChanged(EventArgs e) {
			try {
				base.OnEnabledChanged(e);
				date.Enabled = time.Enabled = this.Enabled;
			}
			catch (Exception error) { error.ShowError(); }
		}
		/// <summary>
		/// If the date is set but the time is empty, the time box is first set to DateTime.Today,
		/// which gives 00:00. Seconds are always zero. For example, a date of 2 March plus a time
		/// of 14:35:50 gives 2 March 14:35:00. Clearing the date clears the whole value, whatever
		/// the time box holds.
		/// </summary>
		private void dateTime_ValueModified(object sender, EventArgs e) {
			try {
				if (date.HasValue) {
					if (!time.HasValue) time.Value = DateTime.Today;
					Value = new DateTime(((DateTime)date.Value).Year, ((DateTime)date.Value).Month, ((DateTime)date.Value).Day, ((DateTime)time.Value).Hour, ((DateTime)time.Value).Minute, 0);
				}
				else Value = null;
				if (ValueModified != null) ValueModified(this, e);
			}
			catch (Exception error) { error.ShowError(); }
		}
		private DateTime? storedValue;
		private bool storedEnabled;
		public virtual void StoreValue() {
			storedValue = this.Value;
			storedEnabled = this.Enabled;
		}
		public virtual void RestoreValue() {
			this.Value = storedValue;
			this.Enabled = storedEnabled;
		}
		public virtual void ClearValue() {
			this.Value = null;
		}
	}
}
