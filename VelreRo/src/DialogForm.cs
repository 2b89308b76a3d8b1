/*
 * Base for every dialog here. The shorter constructors pass null for the button texts they omit,
 * and the full constructor sets the window icon from the embedded logo resource.
 */
using Optimum.Library;
using System.Reflection;
using System.Windows.Forms;
using Image = System.Drawing.Image;

namespace VelreRo
{
	abstract class DialogForm: Optimum.Library.DialogForm
	{
		public DialogForm(string text): this(text, null as string) { }
		public DialogForm(string text, string okButtonText): this(text, okButtonText, null as string) { }
		public DialogForm(string text, string okButtonText, string middleButtonText): base(text, okButtonText, middleButtonText)
		{
			this.Icon = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("VelreRo.Images.logo.ico"));
		}
	}
}
