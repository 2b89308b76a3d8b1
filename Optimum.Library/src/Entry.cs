/*
 * Builds one labelled form row: an optional check box, a caption label with a dotted leader, the
 * editor control, and an optional measure box and small buttons chosen by which interfaces the
 * editor implements. The Entry constructor adds these children, then runs the enabled/read-only
 * and compact handlers once so their state matches the editor from the start. The check box shows
 * and toggles the editor's Enabled state. The label widens to the Withdraw width so the editors of
 * several entries can line up. The buttons and Alt+arrow keys call the editor's suggest, choose,
 * detail and action members. Each event handler and On... override catches exceptions and passes
 * them to ShowError instead of letting them leave the event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Optimum.Library {
	public class Entry: Panel, IWithdrawable {
		/// <summary>
		/// Drawn checked while the editor is enabled and unchecked while it is disabled, so it
		/// holds no checked state of its own. Its own Enabled only decides whether the disabled
		/// glyph is drawn and whether the user can toggle.
		/// </summary>
		class CheckBox: Control {
			readonly Size preferredSize;
			Control editor;
			bool mouseOver;

			/// <summary>
			/// Margin is reset before the top offset is added, so setting the property again never
			/// stacks the offsets. Non-compact moves the box down by the 3D border height plus one.
			/// </summary>
			public bool Compact { set {
				Margin = new Padding(0, 0, Metrics.EmSize50, 0);
				if(value) return;
				Margin += new Padding(0, SystemInformation.Border3DSize.Height + 1, 0, 0);
			} }

			public CheckBox(Control editor) {
				SetStyle(ControlStyles.ContainerControl, false);
				SetStyle(ControlStyles.Selectable, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				this.editor = editor;
				// Subscribing here lets the glyph repaint whenever the editor is enabled or
				// disabled from anywhere, not only by this control.
				editor.EnabledChanged += editor_EnabledChanged;
				// The two extra pixels leave room for the glyph drawn at (1,1) inside the focus
				// rectangle.
				using(Graphics graphics = CreateGraphics())
				preferredSize = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal) + new Size(2, 2);
			}

			protected override void OnPaint(PaintEventArgs e) {
				try {
					Point point = new Point(1, 1);
					base.OnPaint(e);
					// Outer test picks checked or unchecked from the editor. Inner tests pick
					// disabled, hot (mouse over) or normal from this control.
					if(editor.Enabled)
						if(Enabled)
							if(mouseOver) CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.CheckedHot);
							else CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.CheckedNormal);
						else
							CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.CheckedDisabled);
					else
						if(Enabled)
							if(mouseOver) CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.UncheckedHot);
							else CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.UncheckedNormal);
						else
							CheckBoxRenderer.DrawCheckBox(e.Graphics, point, CheckBoxState.UncheckedDisabled);
					if(Focused)
						ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(Point.Empty, preferredSize));
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnKeyUp(KeyEventArgs e) {
				try {
					base.OnKeyUp(e);
					// Acts on key release, so holding Space does not toggle repeatedly.
					if(e.KeyCode != Keys.Space) return;
					editor.Enabled = !editor.Enabled;
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnMouseEnter(EventArgs e) {
				try {
					base.OnMouseEnter(e);
					mouseOver = true;
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnMouseLeave(EventArgs e) {
				try {
					base.OnMouseLeave(e);
					mouseOver = false;
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnMouseDown(MouseEventArgs e) {
				try {
					base.OnMouseDown(e);
					// The control is Selectable but is not focused by clicking unless asked, and
					// the focus rectangle depends on Focused.
					Focus();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnClick(EventArgs e) {
				try {
					base.OnClick(e);
					editor.Enabled = !editor.Enabled;
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnGotFocus(EventArgs e) {
				try {
					base.OnGotFocus(e);
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnLostFocus(EventArgs e) {
				try {
					base.OnLostFocus(e);
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			/// <summary>
			/// When a Space or click enables the editor while the box has focus, focus moves
			/// straight into the editor for typing.
			/// </summary>
			void editor_EnabledChanged(object sender, EventArgs e) {
				try {
					if(editor.Enabled && Focused)
						editor.Focus();
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			public override Size GetPreferredSize(Size proposedSize) {
				return preferredSize;
			}
		}

		/// <summary>
		/// Draws the caption with a trailing colon and, when widened past its text, a dotted leader
		/// line out to its right edge.
		/// </summary>
		class Label: Control {
			/// <summary>
			/// With the default pen width of one, this gives a one-pixel dash followed by an
			/// EmSize-1 gap, so one dot every EmSize pixels.
			/// </summary>
			static float[] dashPattern = { 1, Metrics.EmSize-1 };
			Entry entry;
			Size preferredSize;

			/// <summary>
			/// Width of the caption text with its leader room, not widened by the withdraw.
			/// </summary>
			public int TextWidth { get { return preferredSize.Width; } }

			public bool Compact { set {
				Margin = Padding.Empty;
				if(value) return;
				Margin += new Padding(0, SystemInformation.Border3DSize.Height + 1, 0, 0);
			} }

			public Label(string text, Entry entry) {
				SetStyle(ControlStyles.ContainerControl, false);
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				this.entry = entry;
				Text = text+":";
				preferredSize = Metrics.GetTextSize(Text, Font);
				preferredSize.Height += 1;
				// Reserves EmSize-1 pixels after the text, so a leader has room to end before the
				// editor.
				preferredSize.Width += Metrics.EmSize-1;
			}

			protected override void OnPaint(PaintEventArgs e) {
				try {
					base.OnPaint(e);
					// Worked example with EmSize 10 and text 50 wide: preferred width is 59, so
					// stop is 50, the end of the text. At a laid-out width of 100, start is 89,
					// and dots run from 89 back to 50. At the natural width of 59, start is 48,
					// which is not greater than stop, so no line is drawn.
					int start = Size.Width-Metrics.EmSize-1;
					int stop = preferredSize.Width-Metrics.EmSize+1;
					// Scales the line height by ascent over em height, which puts the leader one
					// pixel above the text baseline.
					int height = (int)(Font.GetHeight(e.Graphics)*Font.FontFamily.GetCellAscent(FontStyle.Regular)/Font.FontFamily.GetEmHeight(FontStyle.Regular))-1;
					if(Enabled) {
						using(SolidBrush brush = new SolidBrush(SystemColors.ControlText))
							e.Graphics.DrawString(Text, Font, brush, 0, 0, new StringFormat(StringFormat.GenericTypographic));
						if(start > stop) using(Pen pen = new Pen(SystemColors.ControlText)) {
							pen.DashPattern = dashPattern;
							e.Graphics.DrawLine(pen, start, height, stop, height);
						}
					} else {
						// The disabled look is the text drawn light at (1,1), then dark at (0,0)
						// over it, giving an embossed effect. The leader gets the same two-pass
						// treatment below.
						using(SolidBrush light = new SolidBrush(SystemColors.ControlLightLight))
						using(SolidBrush shadow = new SolidBrush(SystemColors.ControlDark)) {
							e.Graphics.DrawString(Text, Font, light, 1, 1, new StringFormat(StringFormat.GenericTypographic));
							e.Graphics.DrawString(Text, Font, shadow, 0, 0, new StringFormat(StringFormat.GenericTypographic));
						}
						if(start > stop) using(Pen pen = new Pen(SystemColors.ControlDark)) {
							pen.DashPattern = dashPattern;
							e.Graphics.DrawLine(pen, start, height, stop, height);
							pen.Color = SystemColors.ControlLightLight;
							e.Graphics.DrawLine(pen, start+1, height+1, stop+1, height+1);
						}
					}
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			public override Size GetPreferredSize(Size proposedSize) {
				Size size = Size.Empty;
				// Withdraw measures from the Entry's left edge, so the check box width and the
				// margins between it and the label are taken off first. Example: withdraw 120, box
				// width 15, box right margin 6, label left margin 0 gives a label width of 99. The
				// width never falls below the text width.
				int withdraw = entry.checkBox == null ? entry.withdraw : entry.withdraw-entry.checkBox.Width-entry.checkBox.Margin.Right-Margin.Left;
				size.Width = Math.Max(preferredSize.Width, withdraw);
				size.Height = preferredSize.Height;
				return size;
			}
		}

		/// <summary>
		/// Read-only box that shows the editor's Measure text next to it and follows every
		/// MeasureChanged.
		/// </summary>
		public class Measure: TextBox {

			public Measure(IMeasurable editor): base(editor.MeasureLength) {
				ReadOnly = true;
				Margin = new Padding(Metrics.EmSize50, 0, 0, 0);
				Value = editor.Measure;
				editor.MeasureChanged += (e, i) => Text = editor.Measure;
			}

			protected override void OnTabStopChanged(EventArgs e) {
				try {
					base.OnTabStopChanged(e);
					// Any attempt to change TabStop switches it back off, so tabbing skips this
					// box. Setting the same value again raises no further change.
					TabStop = false;
				} catch(Exception exception) {
					exception.ShowError();
				}
			}
		}

		/// <summary>
		/// Small push button that cannot take focus, so clicking it leaves focus in the editor.
		/// </summary>
		class Button: Control {
			Size preferredSize;
			bool mouseDown;

			public bool Compact { set {
				// Square with the default font's height. The non-compact size is enlarged by an
				// amount derived from the 3D border size, and the parent is laid out again so the
				// new size takes effect.
				preferredSize = new Size(DefaultFont.Height, DefaultFont.Height);
				if(!value)
					preferredSize += SystemInformation.Border3DSize.Add(1).Multiply(2);
				if(Parent != null) Parent.PerformLayout();
			} }

			public Button(string text) {
				SetStyle(ControlStyles.ContainerControl, false);
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.ResizeRedraw, true);
				Text = text;
				Margin = new Padding(Metrics.EmSize50, 0, 0, 0);
			}

			protected override void OnPaint(PaintEventArgs e) {
				try {
					StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
					base.OnPaint(e);
					Size size = Metrics.GetTextSize(Text, Font);
					int x = (Width-size.Width)/2;
					int y = (Height-size.Height)/2;
					// While pressed, the face is drawn flat and the text moves one pixel down and
					// right.
					if(mouseDown) {
						ControlPaint.DrawButton(e.Graphics, ClientRectangle, ButtonState.Flat);
						x++;
						y++;
					} else
						ControlPaint.DrawButton(e.Graphics, ClientRectangle, ButtonState.Normal);
					if(Enabled)
						using(SolidBrush brush = new SolidBrush(SystemColors.ControlText))
							e.Graphics.DrawString(Text, Font, brush, x, y, sf);
					else
						using(SolidBrush light = new SolidBrush(SystemColors.ControlLightLight))
						using(SolidBrush shadow = new SolidBrush(SystemColors.ControlDark)) {
							e.Graphics.DrawString(Text, Font, light, x+1, y+1, sf);
							e.Graphics.DrawString(Text, Font, shadow, x, y, sf);
						}
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnMouseDown(MouseEventArgs e) {
				try {
					base.OnMouseDown(e);
					mouseDown = true;
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			protected override void OnMouseUp(MouseEventArgs e) {
				try {
					base.OnMouseUp(e);
					mouseDown = false;
					Invalidate();
				} catch(Exception exception) {
					exception.ShowError();
				}
			}

			public override Size GetPreferredSize(Size proposedSize) {
				return preferredSize;
			}
		}

		CheckBox checkBox;
		Label label;
		Control editor;
		Measure measure;
		Button suggestValue;
		Button showChoice;
		Button detailValue;
		Button showActions;
		string labelText;
		/// <summary>
		/// Distance from the Entry's left edge to where the editor begins, read by
		/// Label.GetPreferredSize during layout.
		/// </summary>
		int withdraw;

		public int Withdraw { get { return withdraw; } set {
			// Rejects a width too small for the check box and caption text, so the label never has
			// to shrink below its text.
			if(value < PreferredWithdraw) throw new Exception("value < PreferredWithdraw");
			withdraw = value;
			PerformLayout();
		} }

		public int PreferredWithdraw {
			get {
				if(checkBox == null) return label.TextWidth;
				// The sum of the widths Label.GetPreferredSize subtracts again, so setting
				// Withdraw to this value gives the label exactly its text width.
				return checkBox.PreferredSize.Width+checkBox.Margin.Right+label.Margin.Left+label.TextWidth;
			}
		}

		public int InternalWithdraw { get { return Withdraw; } }

		public string LabelText { get { return labelText; } }

		public Control Editor { get { return editor; } }

		public bool HasCheckBox { get { return checkBox != null; } }

		/// <summary>
		/// Null when the entry has no check box.
		/// </summary>
		public bool? CheckBoxEnabled { get { return checkBox == null ? (bool?)null : checkBox.Enabled; } }

		public Entry(string labelText, Control editor): this(labelText, editor, false, false) {
		}

		public Entry(string labelText, Control editor, bool checkBoxEnabled): this(labelText, editor, true, checkBoxEnabled) {
		}

		Entry(string labelText, Control editor, bool hasCheckBox, bool checkBoxEnabled): base(new HLayoutEngine()) {
			ToolTip toolTip = new ToolTip();
			// Both checks come before any child is created, so a bad argument leaves no half-built
			// entry.
			if(!labelText.HasValue()) throw new ArgumentNullException("labelText");
			if(editor == null) throw new ArgumentNullException("editor");
			this.labelText = labelText;
			this.editor = editor;
			if(hasCheckBox) {
				checkBox = new CheckBox(editor);
				checkBox.Enabled = checkBoxEnabled;
				Controls.Add(checkBox);
			}
			label = new Label(labelText, this);
			// Clicking the caption moves selection to the editor, since the label itself is not
			// selectable.
			label.Click += (e, i) => editor.SelectControl();
			Controls.Add(label);
			// The entry takes over the editor's margin as its own row spacing and zeroes the
			// editor's, so the space is not counted twice inside the row.
			Margin = editor.Margin;
			editor.Margin = Padding.Empty;
			editor.EnabledChanged += editor_EnabledChanged_ReadOnlyChanged;
			if(editor is IEditor) {
				(editor as IEditor).ReadOnlyChanged += editor_EnabledChanged_ReadOnlyChanged;
				(editor as IEditor).CompactChanged += editor_CompactChanged;
			}
			// Children are added in this order: check box, label, editor, measure, then the
			// buttons. This is the order the layout engine receives them.
			Controls.Add(editor);
			if(editor is IMeasurable) {
				measure = new Measure(editor as IMeasurable);
				toolTip.SetToolTip(measure, Resx.Optimum.Library.Entry.measure_ToolTip);
				Controls.Add(measure);
			}
			// The key handler is only attached when at least one shortcut target exists.
			if(editor is ISuggestable || editor is IChoosable || editor is IDetailable || editor is IAction)
				editor.KeyDown += editor_KeyDown;
			if(editor is ISuggestable) {
				suggestValue = new Button("A");
				suggestValue.Click += suggestValue_Click;
				toolTip.SetToolTip(suggestValue, Resx.Optimum.Library.Entry.suggestValue_ToolTip);
				Controls.Add(suggestValue);
			}
			if(editor is IChoosable) {
				showChoice = new Button("...");
				showChoice.Click += showChoice_Click;
				toolTip.SetToolTip(showChoice, Resx.Optimum.Library.Entry.showChoice_ToolTip);
				Controls.Add(showChoice);
			}
			if(editor is IDetailable) {
				detailValue = new Button("?");
				detailValue.Click += detailValue_Click;
				toolTip.SetToolTip(detailValue, Resx.Optimum.Library.Entry.detailValue_ToolTip);
				Controls.Add(detailValue);
			}
			if(editor is IAction) {
				showActions = new Button("!");
				showActions.Click += showActions_Click;
				toolTip.SetToolTip(showActions, Resx.Optimum.Library.Entry.showActions_ToolTip);
				Controls.Add(showActions);
			}
			// Called once directly, because neither event has fired yet for the editor's starting
			// state.
			editor_EnabledChanged_ReadOnlyChanged(editor, new EventArgs());
			editor_CompactChanged(editor, new EventArgs());
		}

		void editor_EnabledChanged_ReadOnlyChanged(object sender, EventArgs e) {
			try {
				// Editors that do not implement IEditor count as never read-only. The measure box
				// follows only Enabled, not read-only.
				bool readOnly = editor is IEditor && (editor as IEditor).ReadOnly;
				label.Enabled = editor.Enabled;
				if(measure != null) {
					// Flipping first means each call changes Enabled at least once: a target equal
					// to the old value costs two changes, and a different target is reached by the
					// flip itself.
					measure.Enabled = !measure.Enabled; // xp style miatt
					measure.Enabled = editor.Enabled;
				}
				if(suggestValue != null) {
					suggestValue.Enabled = !suggestValue.Enabled; // xp style miatt
					suggestValue.Enabled = editor.Enabled && !readOnly;
				}
				if(showChoice != null) {
					showChoice.Enabled = !showChoice.Enabled; // xp style miatt
					showChoice.Enabled = editor.Enabled && !readOnly;
				}
				if(showActions != null) {
					showActions.Enabled = !showActions.Enabled; // xp style miatt
					showActions.Enabled = editor.Enabled && !readOnly;
				}
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void editor_CompactChanged(object sender, EventArgs e) {
			try {
				// A sender that is not an IEditor is treated as non-compact, which is also what
				// the constructor's first call produces for such editors.
				bool compact = sender is IEditor && (sender as IEditor).Compact;
				if(checkBox != null) checkBox.Compact = compact;
				label.Compact = compact;
				if(measure != null) measure.Compact = compact;
				if(suggestValue != null) suggestValue.Compact = compact;
				if(showChoice != null) showChoice.Compact = compact;
				if(detailValue != null) detailValue.Compact = compact;
				if(showActions != null) showActions.Compact = compact;
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void editor_KeyDown(object sender, KeyEventArgs e) {
			try {
				// Only plain Alt counts. Alt combined with Shift or Ctrl is ignored.
				if(e.Modifiers != Keys.Alt) return;
				// Alt+Left suggests, Alt+Down shows the choice, Alt+Right details and Alt+Up opens
				// the actions menu. Each shortcut works only while its button is enabled, so a
				// read-only or disabled editor ignores it as the buttons do.
				if(e.KeyCode == Keys.Left && sender is ISuggestable && suggestValue.Enabled) (sender as ISuggestable).SuggestValue();
				else if(e.KeyCode == Keys.Down && sender is IChoosable && showChoice.Enabled) (sender as IChoosable).ShowChoice();
				else if(e.KeyCode == Keys.Right && sender is IDetailable && detailValue.Enabled) (sender as IDetailable).DetailValue();
				else if(e.KeyCode == Keys.Up && sender is IAction && showActions.Enabled) showActions_Click(this, new EventArgs());
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void suggestValue_Click(object sender, EventArgs e) {
			try {
				(editor as ISuggestable).SuggestValue();
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void showChoice_Click(object sender, EventArgs e) {
			try {
				(editor as IChoosable).ShowChoice();
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void detailValue_Click(object sender, EventArgs e) {
			try {
				(editor as IDetailable).DetailValue();
			} catch(Exception exception) {
				exception.ShowError();
			}
		}

		void showActions_Click(object sender, EventArgs e) {
			try {
				// A null array means no menu at all. A new ContextMenuStrip is built on each call
				// and shown just below the bottom-left corner of the "!" button.
				ToolStripItem[] actions = (editor as IAction).GetActions();
				if(actions == null) return;
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				contextMenuStrip.Items.AddRange(actions);
				contextMenuStrip.Show(showActions, new Point(0, showActions.Height));
			} catch(Exception exception) {
				exception.ShowError();
			}
		}
	}
}
