/*
 * Dialog that names the copy of a database. It shows the source name read-only and writes the
 * typed destination name into the DbInfo the caller passed in, so the caller's object holds the
 * new name.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class CopyDb: DialogForm
	{
		DbInfo destinationDbInfo;
		TextBox sourceDbName = new TextBox(20) { ReadOnly = true };
		TextBox destinationDbName = new TextBox(20);

		public CopyDb(DbInfo sourceDbInfo, DbInfo destinationDbInfo): base("Bylos kopijavimas", "Kopijavimas")
		{
			this.destinationDbInfo = destinationDbInfo;
			this.SuspendLayout();
			sourceDbName.Text = sourceDbInfo.Name;
			this.Controls.Add(new Entry("Kopijuojamos bylos pavadinimas", sourceDbName));
			this.Controls.Add(new Entry("Naujos bylos pavadinimas", destinationDbName));
			this.ResumeLayout();
		}
		protected override void ValidateOkButtonClick()
		{
			base.ValidateOkButtonClick();
			// The name is stored before it is validated, so a rejected name stays in
			// destinationDbInfo.
			destinationDbInfo.Name = destinationDbName.Text;
			destinationDbInfo.ValidateName();
		}
	}
}
