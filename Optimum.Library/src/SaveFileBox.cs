/*
 * Text box that holds the full path of a file to be written, optionally limited to one extension.
 * OnValidating checks the typed path, ShowChoice fills the box from a save-file dialog, and
 * DetailValue opens the file with its associated program. Unlike the open-file check, a path to a
 * file that does not exist yet is accepted.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using static Optimum.Library.ExtensionMethods;
using static Optimum.Library.Formatting;
using static Resx.Optimum.Library.SaveFileBox;

namespace Optimum.Library {

  public class SaveFileBox : TextBox, IChoosable, IDetailable {

    private string defaultFolder;
    public string DefaultFolder { get { return defaultFolder; } set { defaultFolder = value; } }

    private string extension;

    public SaveFileBox(string extension, int length)
      : base(length) {
      if (!extension.HasValue()) {
        return;
      }
      // Kept in lower case, including the leading dot that FileInfo.Extension returns, so the
      // comparison during validation ignores case.
      this.extension = extension.ToLower();
    }

    protected override void OnValidating(CancelEventArgs e) {
      try {
        base.OnValidating(e);
        if (!HasValue) {
          return;
        }
        var fileInfo = new FileInfo(this.Text);
        // A relative path expands to a different full name and is rejected. The path must be typed
        // as an absolute, normalized path.
        if (Text != fileInfo.FullName) {
          throw new Exception(xFolderIsNotSpecified);
        }
        if (extension.HasValue() && fileInfo.Extension.ToLower() != extension) {
          throw new Exception(Arguments(xFileExtensionIsNot, extension));
        }
      } catch (Exception x) {
        // The error message is always shown, but focus is held only when the box is editable.
        e.Cancel = !this.ReadOnly;
        x.ShowError();
      }
    }

    public void ShowChoice() {
      var saveFileDialog = new SaveFileDialog();
      if (this.Parent is Entry) {
        saveFileDialog.Title = (this.Parent as Entry).LabelText;
      }
      // The initial folder comes from the current file if it already exists, otherwise from an
      // existing DefaultFolder, otherwise from the documents folder.
      if (HasValue && File.Exists(Value)) {
        saveFileDialog.InitialDirectory = new FileInfo(Value).DirectoryName;
      } else if (DefaultFolder.HasValue() && Directory.Exists(DefaultFolder)) {
        saveFileDialog.InitialDirectory = DefaultFolder;
      } else {
        saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }
      if (extension.HasValue()) {
        saveFileDialog.Filter = Arguments("*{0}|*{0}", extension);
      }
      if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        return;
      }
      this.Text = saveFileDialog.FileName;
      // The chosen name skips OnValidating and goes straight to the validated notification.
      this.OnValidated(new EventArgs());
    }

    public void DetailValue() {
      if (!HasValue) {
        return;
      }
      Process.Start(Text);
    }

  }

}
