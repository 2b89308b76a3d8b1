/*
 * Modal dialog base that places every control added to the form into a filling content panel,
 * above a right-docked row holding an optional OK button, an optional middle button and an
 * always-present close button. The OK path runs ValidateOkButtonClick and then
 * ProcessOkButtonClick. Any exception cancels the dialog result, so the form stays open, and the
 * error is shown. Subclasses can hand a control to CloseButtonAlignTo. The close button then takes
 * that control's width and, once the form is shown, lines up with it horizontally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Optimum.Library
{
	public abstract class DialogForm : Form
	{
		private Panel controlPanel;
		private Panel buttonPanel;
		private Button okButton;
		private Button middleButton;
		private CloseButton closeButton;

		/// <summary>
		/// Optional target read both by OnShown and by CloseButton's preferred size; when null, the
		/// close button keeps its own size and position.
		/// </summary>
		private Control closeButtonAlignTo;

		public Button OkButton
		{
			get { return okButton; }
		}
		public Button MiddleButton
		{
			get { return middleButton; }
		}

		public Control CloseButtonAlignTo { set { closeButtonAlignTo = value; } }

		public DialogForm(string text) : this(text, null, null) { }
		public DialogForm(string text, string okButtonText) : this(text, okButtonText, null) { }
		public DialogForm(string text, string okButtonText, string middleButtonText) : base(new VLayoutEngine())
		{
			this.Icon = Icons.Optimum;

			this.Text = text;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;

			SuspendLayout();

			// controlPanel is assigned before it is added, so OnControlAdded can recognise it and
			// leave it on the form itself.
			controlPanel = new Panel(new VLayoutEngine());
			controlPanel.Dock = DockStyle.Fill;
			this.Controls.Add(controlPanel);

			buttonPanel = new Panel(new HLayoutEngine());
			buttonPanel.Dock = DockStyle.Right;

			if(okButtonText.HasValue())
			{
				okButton = new Button(okButtonText);
				// Extra right margin separates the OK button from the next button in the row.
				okButton.Margin += new Padding(0, 0, Metrics.EmSize50, 0);
				okButton.Click += okButton_Click;
				okButton.DialogResult = DialogResult.OK;
				this.AcceptButton = okButton;
				buttonPanel.Controls.Add(okButton);
			}

			if(middleButtonText.HasValue())
			{
				middleButton = new Button(middleButtonText);
				middleButton.Click += middleButton_Click;
				middleButton.Margin += new Padding(0, 0, Metrics.EmSize50, 0);
				buttonPanel.Controls.Add(middleButton);
			}

			// The close button's caption depends on whether an OK button exists: it reads as
			// cancel next to OK and as close when it stands alone.
			closeButton = new CloseButton(okButtonText.HasValue() ? Resx.Optimum.Library.DialogForm.cancelButton : Resx.Optimum.Library.DialogForm.closeButton, this);
			closeButton.Click += closeButton_Click;
			// As CancelButton, Escape triggers it, which ends in Close().
			this.CancelButton = closeButton;
			buttonPanel.Controls.Add(closeButton);

			this.Controls.Add(buttonPanel);

			ResumeLayout();
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			try
			{
				base.OnControlAdded(e);

				// The null check covers calls made before the panels exist, and the two panels
				// themselves stay direct children of the form. Any other control is moved into
				// controlPanel, which takes it off the form's own collection.
				if(controlPanel == null || e.Control == controlPanel || e.Control == buttonPanel) return;

				// Only the first redirected control adds the bottom gap between the content and
				// the button row, so the gap is added once.
				if(controlPanel.Controls.Count == 0)
					controlPanel.Margin += new Padding(0, 0, 0, Metrics.EmSize50);

				controlPanel.Controls.Add(e.Control);
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}
		protected override void OnShown(EventArgs e)
		{
			try
			{
				base.OnShown(e);

				if(closeButtonAlignTo == null) return;

				// Compares the left screen edges of the close button and the target. For example,
				// a close button at x=420 and a target at x=300 give dif=120, which is added to
				// the close button's right margin.
				int end = closeButtonAlignTo.PointToScreen(new Point(0, 0)).X;
				int start = closeButton.PointToScreen(new Point(0, 0)).X;
				int dif = start - end;
				closeButton.Margin += new Padding(0, 0, dif, 0);
			}
			catch(Exception error)
			{
				error.ShowError();
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			try
			{
				ValidateOkButtonClick();

				// WinForms sets the form's DialogResult to the button's OK value before Click
				// handlers run. A validation override that resets it to None stops processing and
				// keeps the dialog open.
				if(DialogResult == DialogResult.None) return;

				ProcessOkButtonClick();
			}
			catch(Exception error)
			{
				// Resetting to None keeps a modal dialog from closing after a failed validation or
				// processing step.
				DialogResult = DialogResult.None;
				error.ShowError();
			}
		}
		private void middleButton_Click(object sender, EventArgs e)
		{
			try
			{
				ValidateMiddleButtonClick();
				// The middle button has no DialogResult, so the form only closes if the processing
				// step sets one.
				ProcessMiddleButtonClick();
			}
			catch(Exception error)
			{
				DialogResult = DialogResult.None;
				error.ShowError();
			}
		}
		private void closeButton_Click(object sender, EventArgs e)
		{
			try { Close(); }
			catch(Exception error) { error.ShowError(); }
		}

		protected virtual void ValidateOkButtonClick()
		{
			ValidateEditors(this);
		}
		protected virtual void ProcessOkButtonClick() { }

		protected virtual void ValidateMiddleButtonClick() { }
		protected virtual void ProcessMiddleButtonClick() { }

		/// <summary>
		/// Depth-first walk: a control's descendants are checked before the control itself. The
		/// first enabled, writable, required editor with no value gets selected and raises an
		/// exception, which okButton_Click catches.
		/// </summary>
		private void ValidateEditors(Control control)
		{
			foreach(Control child in control.Controls)
			{
				ValidateEditors(child);

				if(child.Enabled && child is IEditor && !(child as IEditor).ReadOnly && !(child as IEditor).Optional && !(child as IEditor).HasValue)
				{
					child.SelectControl();

					// The message is chosen in this order: the editor's own custom message, then a
					// generic message if the parent is not an Entry, then a message built from the
					// Entry's label text.
					string message = (child as IEditor).CustomValidationMessage;

					if(message.HasValue()) throw new Exception(message);

					if(!(child.Parent is Entry)) throw new Exception(Resx.Optimum.Library.DialogForm.xActiveFieldHasNoValue);

					throw new Exception(Resx.Optimum.Library.DialogForm.xFieldHasNoValue.Arguments((child.Parent as Entry).LabelText));
				}
			}
		}

		private class CloseButton : Button
		{
			private DialogForm dialogForm;

			public CloseButton(string text, DialogForm dialogForm) : base(text) { this.dialogForm = dialogForm; }

			public override Size GetPreferredSize(Size proposedSize)
			{
				// The button's width matches the alignment target while its height stays its own,
				// so both controls span the same horizontal extent.
				if(dialogForm != null && dialogForm.closeButtonAlignTo != null)
					return new Size(dialogForm.closeButtonAlignTo.Width, base.GetPreferredSize(proposedSize).Height);

				return base.GetPreferredSize(proposedSize);
			}
		}
	}
}
