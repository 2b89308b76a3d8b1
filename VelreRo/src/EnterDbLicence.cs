/*
 * Dialog with a single wide licence field, public so the code that shows it can read the text.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class EnterDbLicence: DialogForm
	{
		public TextBox licence = new TextBox(150);
		public EnterDbLicence(): base("Licencijos įrašymas", "Įrašymas")
		{
			this.SuspendLayout();
			this.Controls.Add(new Entry("Licencija", licence));
			this.ResumeLayout();
		}
	}
}
