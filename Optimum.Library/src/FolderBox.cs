/*
 * A text box for a folder path: it checks that the folder exists, offers a folder browser and can
 * open the folder in Explorer.
 */
namespace Optimum.Library {
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;

	using LibraryResx = Optimum.Library.Resx.Optimum.Library.FolderBox;

	public class FolderBox : TextBox, IChoosable, IDetailable {
		private string defaultFolder;

		public string DefaultFolder {
			get {
				return defaultFolder;
			}
			set {
				defaultFolder = value;
			}
		}

		public FolderBox(int length) : base(length) {
		}

		/// <summary>
		/// An empty box passes; a non-empty path with no folder behind it shows an error.
		/// </summary>
		protected override void OnValidating(CancelEventArgs e) {
			try {
				base.OnValidating(e);
				if (HasValue && !Directory.Exists(Text)) {
					throw new Exception(LibraryResx.xFolderDoesNotExist);
				}
			}
			catch (Exception x) {
				// Cancelling keeps the focus here, so only an editable box holds the user until
				// the path is fixed.
				e.Cancel = !ReadOnly;
				x.ShowError();
			}
		}

		public void ShowChoice() {
			var dialog = new FolderBrowserDialog();
			if (Parent is Entry) {
				dialog.Description = (Parent as Entry).LabelText;
			}
			// The browser starts at the current value if that folder exists, else at DefaultFolder
			// if that exists, else at the user's Personal folder.
			dialog.SelectedPath = HasValue && Directory.Exists(Value)
				? Value
				: DefaultFolder.HasValue() && Directory.Exists(DefaultFolder) ? DefaultFolder :
				  Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (dialog.ShowDialog() != DialogResult.OK) {
				return;
			}
			Text = dialog.SelectedPath;
			// Raised here by hand, since setting Text from code doesn't run the validation events.
			OnValidated(new EventArgs());
		}

		public void DetailValue() {
			if (!HasValue) {
				throw new Exception(LibraryResx.xFolderIsNotSpecified);
			}
			Process.Start("Explorer.exe", Text);
		}

	}

}
