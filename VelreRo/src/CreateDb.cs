/*
 * Dialog asking for a new database name; on OK it stores the name in the caller's DbInfo and
 * checks it with DbInfo.ValidateName.
 */
using Optimum.Library;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;

namespace VelreRo
{
	class CreateDb: DialogForm
	{
		DbInfo dbInfo;
		TextBox dbName = new TextBox(20);

		public CreateDb(DbInfo dbInfo): base("Naujos bylos sukūrimas", "Sukūrimas")
		{
			this.dbInfo = dbInfo;
			this.SuspendLayout();
			this.Controls.Add(new Entry("Bylos pavadinimas", dbName));
			this.ResumeLayout();
		}
		protected override void ValidateOkButtonClick()
		{
			base.ValidateOkButtonClick();
			dbInfo.Name = dbName.Text;
			dbInfo.ValidateName();
		}
	}
}
