/*
 * Login dialog that asks only for a password and connects as sa to the master database of the
 * named SQL Server instance on the local machine.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class Connect: DialogForm
	{
		TextBox userPassword = new TextBox(20) { UseSystemPasswordChar = true };
		public Connect(): base("Prisijungimas", "Prisijungimas")
		{
			this.ShowInTaskbar = true;
			this.SuspendLayout();
			this.Controls.Add(new Entry("Slaptažodis", userPassword));
			this.ResumeLayout();
		}
		protected override void ProcessOkButtonClick()
		{
			Main.Server.Connect(".\\" + Main.SqlServerInstanceName, "master", "sa", userPassword.Text);
		}
	}
}
