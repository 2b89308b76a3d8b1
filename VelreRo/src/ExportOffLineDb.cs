/*
 * Dialog confirming an off-line export. Server, database and user are shown read-only from the
 * constructor arguments, and only the password is typed, read back through the public userPassword
 * field.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class ExportOffLineDb: DialogForm
	{
		TextBox serverName = new TextBox(20) { ReadOnly = true };
		TextBox dbName = new TextBox(20) { ReadOnly = true };
		TextBox userName = new TextBox(20) { ReadOnly = true };
		public TextBox userPassword = new TextBox(20) { UseSystemPasswordChar = true };

		public ExportOffLineDb(string serverName, string dbName, string userName): base("OFF-LINE bylos eksportavimas", "Eksportavimas")
		{
			this.SuspendLayout();
			this.serverName.Value = serverName;
			this.Controls.Add(new Entry("Serverio pavadinimas", this.serverName));
			this.dbName.Value = dbName;
			this.Controls.Add(new Entry("Bylos pavadinimas", this.dbName));
			this.userName.Value = userName;
			this.Controls.Add(new Entry("Vartotojas", this.userName));
			// Makes the password box the dialog's default control, since it is the only field the
			// user can edit.
			this.DefaultControl = userPassword;
			this.Controls.Add(new Entry("Slaptažodis", userPassword));
			this.ResumeLayout();
		}
	}
}
