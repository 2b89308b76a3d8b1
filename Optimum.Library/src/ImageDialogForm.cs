/*
 * Shows a dialog with an image on the left and the dialog's own controls stacked in a column on
 * the right. The constructor builds a horizontal panel holding a picture box and an inner vertical
 * panel. Any control added to the form after that is moved into the inner panel, so derived forms
 * can add controls to the form as usual.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Optimum.Library {

  public abstract class ImageDialogForm : DialogForm {

    private Panel controlPanel;
    private Panel hPanel;

    public ImageDialogForm(string text, Image image)
      : this(text, null, null, image) {
    }

    public ImageDialogForm(string text, string okButtonText, Image image)
      : this(text, okButtonText, null, image) {
    }

    public ImageDialogForm(string text, string okButtonText, string middleButtonText, Image image)
      : base(text, okButtonText, middleButtonText) {
      SuspendLayout();
      hPanel = new Panel(new HLayoutEngine());
      var imageBox = new PictureBox();
      imageBox.Image = image;
      // The right margin is wider than the others, which leaves a larger gap between the image and
      // the controls column.
      imageBox.Margin = new Padding(Metrics.EmSize75, Metrics.EmSize75, Metrics.EmSize + Metrics.EmSize25, Metrics.EmSize75);
      hPanel.Controls.Add(imageBox);
      controlPanel = new Panel(new VLayoutEngine());
      hPanel.Controls.Add(controlPanel);
      Controls.Add(hPanel);
      ResumeLayout();
    }

    /// <summary>
    /// Controls added before controlPanel exists, such as any added by the base constructor, stay
    /// on the form itself. Adding a control to controlPanel takes it out of the form's collection.
    /// </summary>
    protected override void OnControlAdded(ControlEventArgs e) {
      try {
        base.OnControlAdded(e);
        if (controlPanel == null || e.Control == controlPanel || e.Control == hPanel) {
          return;
        }
        controlPanel.Controls.Add(e.Control);
      } catch (Exception x) {
        x.ShowError();
      }
    }

  }

}
