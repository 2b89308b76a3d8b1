/*
 * Dialog choosing a .bck backup file and the database name to import it under. Picking a file
 * suggests the name, and OK checks the name with DbInfo.ValidateName.
 */
using Optimum.Library;
using System;
using System.IO;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class ImportDb: DialogForm
	{
		public OpenFileBox fileName = new OpenFileBox(".bck", 150) { DefaultFolder = Main.Server.BackupFolder };
		public TextBox dbName = new TextBox(20);

		public ImportDb(): base("Bylos importavimas", "Importavimas")
		{
			this.SuspendLayout();
			fileName.ValueChanged += fileName_ValueChanged;
			this.Controls.Add(new Entry("Byla", fileName));
			this.Controls.Add(new Entry("Bylos pavadinimas", dbName));
			this.ResumeLayout();
		}
		private void fileName_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if (fileName.HasValue)
				{
					var fileInfo = new FileInfo(fileName.Text);
					// Strips the extension from the file name, e.g. "C:\Backups\Sales.bck" gives
					// "Sales"; the user may still edit the result.
					dbName.Text = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
				}
			}
			catch (Exception x) { x.ShowError(); }
		}
		protected override void ValidateOkButtonClick()
		{
			base.ValidateOkButtonClick();
			DbInfo.ValidateName(dbName.Text);
		}
	}
}
