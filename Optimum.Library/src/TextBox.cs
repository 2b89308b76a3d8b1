/*
 * Text editor whose size comes from a character length through Metrics, with optional growth
 * supplied from outside and an optional drop-down button at its right edge. Text is always
 * trimmed, and an empty text reads as a null Value. Focus and validation bracket an edit: the
 * value at focus is remembered, and ValueChanged and ValueModified fire on validation if the value
 * differs. Back colour and tab stop are recomputed whenever compactness, optionality, enabled
 * state or read-only state changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Optimum.Library
{
	public class TextBox : System.Windows.Forms.TextBox, IEditor, IGrowable
	{
		/// <summary>
		/// Cached by the Length setter, so GetPreferredSize does no measuring itself.
		/// </summary>
		private Size preferredSize;
		private int maxWidth;
		private int length;
		private int hGrowth;
		private int vGrowth;
		private bool optional;
		private string oldValue;
		private string storedValue;
		/// <summary>
		/// True from gaining focus until validation. While it is set, Text assignments do not raise
		/// ValueChanged, and the change is reported once in OnValidated instead.
		/// </summary>
		private bool validationPending;
		protected bool storedEnabled;
		private Button dropDownButton;

		public bool Notable
		{
			get { return this.ForeColor == Color.Red; }
			set
			{
				if(value)
					this.ForeColor = Color.Red;
				else
					this.ForeColor = SystemColors.ControlText;
			}
		}
		public bool HCanGrow
		{
			get { return Metrics.GetPreferredTextBoxHCanGrow(Length); }
		}
		public bool VCanGrow
		{
			get { return this.Multiline; }
		}
		/// <summary>
		/// Extra pixels added to the preferred width; negative values are rejected and any change
		/// triggers a relayout.
		/// </summary>
		public int HGrowth
		{
			get { return hGrowth; }
			set
			{
				if(value < 0) throw new Exception("value < 0");

				hGrowth = value;
				this.PerformLayout();
			}
		}
		public int VGrowth
		{
			get { return vGrowth; }
			set
			{
				if(value < 0) throw new Exception("value < 0");

				vGrowth = value;
				this.PerformLayout();
			}
		}

		public int Length
		{
			get { return length; }
			set
			{
				if(value <= 0) throw new ArgumentException("value <= 0");

				length = value;

				// Height depends on Multiline, which is why OnMultilineChanged reassigns Length.
				preferredSize = new Size(Metrics.GetPreferredTextBoxWidth(value), Metrics.GetPreferredTextBoxHeight(this.Multiline));
				
				maxWidth = Metrics.GetMaxTextBoxWidth(value);

				// The constructor sets Length before the box has a parent, so the parent relayout
				// is skipped in that case.
				if(this.Parent == null) return;

				this.Parent.PerformLayout();
			}
		}

		public bool Optional
		{
			get { return optional; }
			set
			{
				optional = value;
				SetBackColor();
			}
		}

		public bool Compact
		{
			get { return this.BorderStyle == BorderStyle.None; }
			set
			{
				// A compact box has no border, which also removes the border allowance in
				// GetPreferredSize and makes it tabbable even when read-only.
				this.BorderStyle = value ? BorderStyle.None : BorderStyle.Fixed3D;

				SetBackColor();
				UpdateTabStop();

				if(CompactChanged != null)
					CompactChanged(this, new EventArgs());
			}
		}

		public event EventHandler CompactChanged;

		public new string Text
		{
			get { return base.Text.Trim(); }
			set
			{
				if(value == null)
					base.Text = "";
				else
					base.Text = value.Trim();

				// The event fires on every assignment outside an edit, even when the text does not
				// change.
				if(!validationPending && ValueChanged != null)
					ValueChanged(this, new EventArgs());
			}
		}
		public string Value
		{
			// Empty text after trimming maps to null, so HasValue is false for whitespace-only
			// input.
			get { return Text != "" ? Text : null; }
			set { Text = value; }
		}

		public event EventHandler ValueChanged;
		public event EventHandler ValueModified;

		public virtual string SqlValue
		{
			get { return Value.ToSql(); }
		}
		public virtual string ReportValue
		{
			get { return Value.ToReport(); }
		}
		public virtual string ReportParameterValue
		{
			get { return Text; }
		}

		public virtual bool HasValue
		{
			get { return Value.HasValue(); }
		}
		public virtual string CustomValidationMessage
		{
			get { return null; }
		}

		protected Control DropDownButton
		{
			get { return dropDownButton; }
		}

		bool IEditor.ReadOnly
		{
			get { return this.ReadOnly; }
			set { this.ReadOnly = value; }
		}
		event EventHandler IEditor.ReadOnlyChanged
		{
			add { this.ReadOnlyChanged += value; }
			remove { this.ReadOnlyChanged -= value; }
		}

		public TextBox(int length) : this(length, false) { }
		public TextBox(int length, bool hasDropDownButton)
		{
			this.AutoSize = false;
			this.Margin = Metrics.Margin;

			if(hasDropDownButton)
			{
				// Inside this class, Button names the nested drop-down control below, not the
				// library's Button.
				dropDownButton = new Button(this);
				dropDownButton.Click += DropDownButton_Click;
				this.Controls.Add(dropDownButton);
			}

			this.Length = length;

			SetBackColor();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			try
			{
				base.OnLayout(e);

				if(dropDownButton == null) return;

				dropDownButton.Size = dropDownButton.PreferredSize;
				// Pins the square drop-down button to the top-right corner of the client area.
				dropDownButton.Location = new Point(ClientSize.Width - dropDownButton.Width, 0);
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		protected override void OnMultilineChanged(EventArgs e)
		{
			try
			{
				base.OnMultilineChanged(e);

				this.ScrollBars = this.Multiline ? ScrollBars.Vertical : ScrollBars.None;
				// Reassigning the same length recomputes the cached size for one or five lines.
				this.Length = length;
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			try
			{
				base.OnGotFocus(e);

				// Snapshot compared in OnValidated to decide whether events fire.
				oldValue = Value;
				validationPending = true;
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}
		protected override void OnValidated(EventArgs e)
		{
			try
			{
				base.OnValidated(e);

				// Normalises the trimmed text; validationPending is still true here, so this
				// assignment raises no event.
				Value = Text;
				validationPending = false;

				if(Value != oldValue)
				{
					if(ValueChanged != null)
						ValueChanged(this, e);

					// ValueModified is raised only from here, so it reports user edits. Setting
					// Text from code raises ValueChanged alone.
					if(ValueModified != null)
						ValueModified(this, e);
				}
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

				// Alt+Down opens the drop-down hook as long as a button exists and the box is
				// writable.
				if(dropDownButton != null && !this.ReadOnly && e.Alt && e.KeyCode == Keys.Down)
					DropDownButton_Click(dropDownButton, new EventArgs());
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		protected override void OnReadOnlyChanged(EventArgs e)
		{
			try
			{
				base.OnReadOnlyChanged(e);

				SetBackColor();
				UpdateTabStop();

				if(dropDownButton != null)
					dropDownButton.Enabled = !this.ReadOnly;
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}
		protected override void OnEnabledChanged(EventArgs e)
		{
			try
			{
				base.OnEnabledChanged(e);
				SetBackColor();
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		protected virtual void DropDownButton_Click(object sender, EventArgs e) { }

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Growth is added first and the width is then capped, e.g. 120 preferred + 300 growth
			// = 420 is clipped to a max of 400. The border allowance and the drop-down width are
			// added after the cap.
			Size size = preferredSize + new Size(HGrowth, VGrowth);

			if(size.Width > maxWidth) size.Width = maxWidth;

			if(!Compact) size += SystemInformation.Border3DSize.Add(1d).Multiply(2d);

			if(dropDownButton != null) size.Width += dropDownButton.PreferredSize.Width;

			return size;
		}

		/// <summary>
		/// StoreValue and RestoreValue form a pair that saves and restores both the value and the
		/// enabled state.
		/// </summary>
		public virtual void StoreValue()
		{
			storedValue = Value;
			storedEnabled = this.Enabled;
		}
		public virtual void RestoreValue()
		{
			Value = storedValue;
			this.Enabled = storedEnabled;
		}
		public virtual void ClearValue()
		{
			Value = null;
		}

		/// <summary>
		/// Checked in priority order: compact, then disabled, then read-only, then optional. A
		/// disabled box shares the optional colour.
		/// </summary>
		private void SetBackColor()
		{
			if(Compact)
			{
				this.BackColor = SystemColors.Window;
			}
			else if(!this.Enabled)
			{
				this.BackColor = BackColors.Optional;
			}
			else if(this.ReadOnly)
			{
				this.BackColor = SystemColors.Control;
			}
			else if(Optional)
			{
				this.BackColor = BackColors.Optional;
			}
			else
			{
				this.BackColor = SystemColors.Window;
			}
		}
		private void UpdateTabStop()
		{
			// Read-only boxes are skipped by Tab unless compact.
			this.TabStop = !this.ReadOnly || Compact;
		}

		private class Button : Control
		{
			private TextBox textBox;

			private bool mouseOver;
			private bool pressed;

			public Button(TextBox textBox)
			{
				this.textBox = textBox;

				this.Margin = Padding.Empty;
				this.Padding = Padding.Empty;
				this.Cursor = Cursors.Arrow;

				// Not selectable, so clicking it leaves keyboard focus handling to the text box,
				// which OnClick selects.
				SetStyle(ControlStyles.ContainerControl, false);
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.ResizeRedraw, true);

				new ToolTip().SetToolTip(this, Resx.Optimum.Library.Entry.showChoice_ToolTip);
			}

			protected override void OnClick(EventArgs e)
			{
				try
				{
					base.OnClick(e);

					textBox.Select();
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}
			protected override void OnMouseDown(MouseEventArgs e)
			{
				try
				{
					base.OnMouseDown(e);

					pressed = true;
					this.Invalidate();
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}
			protected override void OnMouseEnter(EventArgs e)
			{
				try
				{
					base.OnMouseEnter(e);

					mouseOver = true;
					this.Invalidate();
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}
			protected override void OnMouseLeave(EventArgs e)
			{
				try
				{
					base.OnMouseLeave(e);

					mouseOver = false;
					this.Invalidate();
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}
			protected override void OnMouseUp(MouseEventArgs e)
			{
				try
				{
					base.OnMouseUp(e);

					pressed = false;
					this.Invalidate();
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				try
				{
					base.OnPaint(e);

					// With visual styles, the drawing rectangle extends one pixel past each edge
					// of the control.
					Rectangle bounds = ComboBoxRenderer.IsSupported ? new Rectangle(new Point(-1, -1), new Size(this.Width + 2, this.Height + 2)) : this.ClientRectangle;

					if(ComboBoxRenderer.IsSupported)
					{
						if(!Enabled)
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Disabled);
						else if(pressed)
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Pressed);
						else if(mouseOver)
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Hot);
						else
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
					}
					else
					{
						if(!Enabled)
							ControlPaint.DrawComboButton(e.Graphics, bounds, ButtonState.Inactive);
						else if(pressed)
							ControlPaint.DrawComboButton(e.Graphics, bounds, ButtonState.Pushed);
						else
							ControlPaint.DrawComboButton(e.Graphics, bounds, ButtonState.Normal);
					}
				}
				catch(Exception error)
				{
					error.ShowError();
				}
			}

			public override Size GetPreferredSize(Size proposedSize)
			{
				int size = textBox.Height;

				// A square as tall as the text box's inner area: the 3D border is subtracted only
				// when the box has one.
				if(!textBox.Compact) size -= SystemInformation.Border3DSize.Height * 2;

				return new Size(size, size);
			}
		}
	}
}
