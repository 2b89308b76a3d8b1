/*
 * Main form of a single-window application, built on the dialog form and shown in the taskbar.
 * Missing button texts are passed on as null.
 */
namespace Optimum.Library {
  public abstract class SdiMainForm : DialogForm {

    public SdiMainForm(string text)
      : this(text, null, null) {
    }

    public SdiMainForm(string text, string okButtonText)
      : this(text, okButtonText, null) {
    }

    public SdiMainForm(string text, string okButtonText, string middleButtonText)
      : base(text, okButtonText, middleButtonText) {
      ShowInTaskbar = true;
    }

  }

}
