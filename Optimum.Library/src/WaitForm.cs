/*
 * Non-modal wait window showing a label, optionally over a borderless background image, that
 * displays itself as soon as it is constructed. The placeholder above the label takes up the image
 * height that the label and its margins leave, so the image sets the window size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Optimum.Library {

    public sealed class WaitForm : Form {

        public WaitForm(Image image, String text) : base(new VLayoutEngine()) {
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            DoubleBuffered = true;
            Padding = Padding.Empty;
            SuspendLayout();
            Label label = new Label(text) { Margin = new Padding(Metrics.EmSize * 3, Metrics.EmSize * 2, Metrics.EmSize * 3, Metrics.EmSize * 2), BackColor = Color.Transparent };
            if (image != null) {
                FormBorderStyle = FormBorderStyle.None;
                BackgroundImage = image;
                PlaceHolder pictureBox = new PlaceHolder(false, false, image.Width, image.Height - label.PreferredSize.Height - label.Margin.Vertical);
                pictureBox.BackColor = Color.Transparent;
                Controls.Add(pictureBox);
            } else {
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                ControlBox = false;
            }
            Controls.Add(label);
            ResumeLayout();
            Show();
            // Processes pending messages so the window paints before the caller continues its
            // work.
            Application.DoEvents();
        }

    }

}
