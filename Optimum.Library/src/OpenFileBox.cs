/*
 * Text box that holds the full path of an existing file, optionally limited to one extension.
 * OnValidating checks the typed path, ShowChoice fills the box from an open-file dialog, and
 * DetailValue opens the file with its associated program.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using static Optimum.Library.ExtensionMethods;
using static Optimum.Library.Formatting;
using static Resx.Optimum.Library.OpenFileBox;

namespace Optimum.Library {

  public class OpenFileBox : TextBox, IChoosable, IDetailable {

    private string defaultFolder;
    public string DefaultFolder { get { return defaultFolder; } set { defaultFolder = value; } }

    private string extension;

    public OpenFileBox(string extension, int length)
      : base(length) {
      if (!extension.HasValue()) {
        return;
      }
      // Stored in lower case so it can be compared with the lower-cased FileInfo.Extension. That
      // includes the dot, so the value is expected in the form ".csv".
      this.extension = extension.ToLower();
    }

    protected override void OnValidating(CancelEventArgs e) {
      try {
        base.OnValidating(e);
        if (!HasValue) {
          return;
        }
        var fileInfo = new FileInfo(this.Text);
        // FileInfo expands a relative or unnormalized path, so "data.csv" becomes a full path that
        // differs from Text and is rejected as lacking a folder.
        if (Text != fileInfo.FullName) {
          throw new Exception(xFolderIsNotSpecified);
        }
        if (extension.HasValue() && fileInfo.Extension.ToLower() != extension) {
          throw new Exception(Arguments(xFileExtensionIsNot, extension));
        }
        if (!fileInfo.Exists) {
          throw new Exception(xFileDoesNotExist);
        }
      } catch (Exception x) {
        // A read-only box does not keep focus when it is invalid, because the user could not
        // correct it. The error is still shown.
        e.Cancel = !this.ReadOnly;
        x.ShowError();
      }
    }

    public void ShowChoice() {
      var openFileDialog = new OpenFileDialog();
      if (this.Parent is Entry) {
        openFileDialog.Title = (this.Parent as Entry).LabelText;
      }
      // The initial folder is chosen in this order: the folder of the current file if it exists,
      // then DefaultFolder if it exists, then the user's documents folder.
      if (HasValue && File.Exists(Value)) {
        openFileDialog.InitialDirectory = new FileInfo(Value).DirectoryName;
      } else if (DefaultFolder.HasValue() && Directory.Exists(DefaultFolder)) {
        openFileDialog.InitialDirectory = DefaultFolder;
      } else {
        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }
      if (extension.HasValue()) {
        // With extension ".csv" this gives the filter "*.csv|*.csv", which shows only that
        // extension.
        openFileDialog.Filter = Arguments("*{0}|*{0}", extension);
      }
      if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        return;
      }
      Text = openFileDialog.FileName;
      // Only OnValidated is raised here, so a value picked in the dialog does not go through the
      // checks in OnValidating.
      OnValidated(new EventArgs());
    }

    public void DetailValue() {
      if (!HasValue) {
        return;
      }
      Process.Start(Text);
    }

  }

}
