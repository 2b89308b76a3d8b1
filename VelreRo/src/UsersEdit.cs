/*
 * Dialog that adds a user when userId is null and otherwise edits that existing user. In edit mode
 * the constructor loads the row through Db2This. On OK, ProcessOkButtonClick calls spUserIns or
 * spUserUpd in the named database on Main.Server.
 */
using Optimum.Library;
using System;
using System.Linq;
using System.Windows.Forms;
using TextBox = Optimum.Library.TextBox;
using CheckBox = Optimum.Library.CheckBox;

namespace VelreRo
{
	class UsersEdit: DialogForm
	{
		string dbName;
		string userId;
		TextBox id = new TextBox(10);
		TextBox frsName = new TextBox(30);
		TextBox lstName = new TextBox(30);
		RoleComboBox role;
		CheckBox isActive = new CheckBox("");

		class RoleComboBox: ComboBox<int?>
		{
			string dbName;
			public RoleComboBox(string dbName): base(new int[] { 0, 50 }, Main.Server, null)
			{
				this.dbName = dbName;
			}
			public override string SqlSelect()
			{
				// Role choices come from the database's vwRoles view, ordered by its Sort column.
				return "select Id, Name from [{0}]..vwRoles order by Sort".Arguments(dbName.Replace("]", "]]"));
			}
		}

		public UsersEdit(string dbName, string userId): base(userId == null ? "Naujo vartotojo įrašymas" : "Vartotojo koregavimas", "Įrašymas")
		{
			this.dbName = dbName;
			this.userId = userId;
			// New users are always active: the box is checked and locked, and the insert call
			// takes no active flag.
			if (userId == null) 
			{
				isActive.Checked = true;
				isActive.Enabled = false;
			}
			this.SuspendLayout();
			this.Controls.Add(new Entry("Prisijungimo vardas", id));
			this.Controls.Add(new Entry("Vardas", frsName));
			this.Controls.Add(new Entry("Pavardė", lstName));
			this.Controls.Add(new Entry("Rolė", role = new RoleComboBox(dbName)));
			this.Controls.Add(new Entry("Aktyvus", isActive));
			this.ResumeLayout();
			// Runs after the role box is created above, since Db2This sets role.Value.
			if (userId != null) Db2This();
		}
		protected override void ProcessOkButtonClick()
		{
			string sql;
			if (userId == null)
			{
				sql = "[{0}]..spUserIns {1}, {2}, {3}, {4}".Arguments(dbName.Replace("]", "]]"), id.SqlValue, frsName.SqlValue, lstName.SqlValue, role.SqlValue);
			}
			else
			{
				// Updates are keyed on the original userId, not on the id box, which Db2This makes
				// read-only.
				sql = "[{0}]..spUserUpd {1}, {2}, {3}, {4}, {5}".Arguments(dbName.Replace("]", "]]"), userId.ToSql(),
					frsName.SqlValue, lstName.SqlValue, role.SqlValue, isActive.Checked);
			}
			Main.Server.Execute(sql);
		}
		private void Db2This()
		{
			var sql = @"
					select Id, FrsName, LstName, Role, IsActive 
					from [{0}]..Users 
					where Id = {1}
				".Arguments(dbName.Replace("]", "]]"), userId.ToSql());
			var dataRow = Main.Server.GetDataRow(sql);
			id.ReadOnly = true;
			id.Value = dataRow["Id"].ToString();
			frsName.Value = dataRow["FrsName"].ToString();
			lstName.Value = dataRow["LstName"].ToString();
			role.Value = dataRow["Role"].ToInt();
			// A null IsActive value loads as unchecked.
			isActive.Checked = dataRow["IsActive"].ToBool() ?? false;
		}
	}
}
