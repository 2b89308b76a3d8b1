/*
 * Dialog collecting the server, database, user and password for an off-line import. All four
 * fields are public and start empty, so the code that shows the dialog reads the values
 * afterwards.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class ImportOffLineDb: DialogForm
	{
		public TextBox serverName = new TextBox(20) ;
		public TextBox dbName = new TextBox(20);
		public TextBox userName = new TextBox(20);
		public TextBox userPassword = new TextBox(20) { UseSystemPasswordChar = true };

		public ImportOffLineDb(): base("OFF-LINE bylos importavimas", "Importavimas")
		{
			this.SuspendLayout();
			this.Controls.Add(new Entry("Serverio pavadinimas", serverName));
			this.Controls.Add(new Entry("Bylos pavadinimas", dbName));
			this.Controls.Add(new Entry("Vartotojas", userName));
			this.Controls.Add(new Entry("Slaptažodis", userPassword));
			this.ResumeLayout();
		}
	}
}
