using Optimum.Library;
using System;
using System.IO;
using System.Windows.Forms;
using static System.Environment;

namespace VelreRo
{
	class ExportDb: DialogForm
	{
		public SaveFileBox fileName = new SaveFileBox(".bck", 150) { DefaultFolder = Main.Server.BackupFolder };

		public ExportDb(DbInfo dbInfo): base("Bylos eksportavimas", "Eksportavimas")
		{
			this.SuspendLayout();
			// Defaults to the backup folder plus the database name, e.g. "Sales" becomes "<backup
			// folder>\Sales.bck" (the system's own separator, which SaveFileBox takes as a full path).
			fileName.Text = Path.Combine(Main.Server.BackupFolder, dbInfo.Name + ".bck");
			this.Controls.Add(new Entry("Byla", fileName));
			this.ResumeLayout();
		}
		protected override void ValidateOkButtonClick()
		{
			base.ValidateOkButtonClick();
			// An existing file is never overwritten. The check runs when OK is pressed.
			if (File.Exists(fileName.Text)) throw new Exception("Nurodyta byla diske jau yra.");
		}
	}
}
