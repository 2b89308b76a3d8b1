/*
 * Dialog that changes the sa login's password. It takes the old password and the new one typed
 * twice, and checks that the two new entries match. It then runs sp_password on the current server
 * and reconnects with the new password.
 */
using Optimum.Library;
using System;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class ChangePassword: DialogForm
	{
		TextBox oldPassword = new TextBox(20) { UseSystemPasswordChar = true };
		TextBox newPassword = new TextBox(20) { UseSystemPasswordChar = true };
		TextBox confirmPassword = new TextBox(20) { UseSystemPasswordChar = true };

		public ChangePassword(): base("Slaptažodžio keitimas", "Keitimas")
		{
			this.SuspendLayout();
			this.Controls.Add(new Entry("Senas slaptažodis", oldPassword));
			this.Controls.Add(new Entry("Naujas slaptažodis", newPassword));
			this.Controls.Add(new Entry("Naujo slaptažodžio pakartojimas", confirmPassword));
			this.ResumeLayout();
		}
		protected override void ValidateOkButtonClick()
		{
			base.ValidateOkButtonClick();
			// This is a plain string comparison, so case and trailing spaces must match too.
			if (confirmPassword.Text != newPassword.Text) throw new Exception("Nurodytas naujo slaptažodžio pakartojimas nesutampa su nurodytu nauju slaptažodžiu.");
		}
		protected override void ProcessOkButtonClick()
		{
			"sp_password {0}, {1}, sa".Arguments(oldPassword.SqlValue, newPassword.SqlValue).Execute(Main.Server);
			// Reconnects with the same server, database and user, so later calls run with the new
			// password.
			Main.Server.Connect(Main.Server.ServerName, Main.Server.DatabaseName, Main.Server.UserName, newPassword.Text);
			"Slaptažodis pakeistas sėkmingai.".ShowInformation();
		}
	}
}
