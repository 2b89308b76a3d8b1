/*
 * Dialog listing the users of one database in a grid, with buttons to add, edit and delete them.
 * The grid is filled by SqlUsers against Main.Server. Add and edit open UsersEdit, while delete
 * calls the database's spUserDel procedure. Each handler requeries the grid only after a change
 * succeeds, and shows any exception instead of letting it escape.
 */
using Optimum.Library;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Button = Optimum.Library.Button;
using GroupBox = Optimum.Library.GroupBox;
using Panel = Optimum.Library.Panel;

namespace VelreRo
{
	class Users: DialogForm
	{
		Grid users;
		string dbName;

		public Users(string dbName): base("Bylos \"{0}\" vartotojai".Arguments(dbName))
		{
			this.dbName = dbName;
			this.Icon = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("VelreRo.Images.logo.ico"));
			this.ShowInTaskbar = false;
			this.SuspendLayout();
			var groupBox = new GroupBox("Vartotojai", new HLayoutEngine());
			users = new Grid(Main.Server);
			users.Columns.Add(new GridColumn("Prisijungimo vardas", "Id", 10, HorizontalAlignment.Left));
			users.Columns.Add(new GridColumn("Vardas ir pavardė", "FllName", 30, HorizontalAlignment.Left));
			users.Columns.Add(new GridColumn("Rolė", "RoleName", 50, HorizontalAlignment.Left));
			users.Columns.Add(new IconGridColumn("Aktyvus", "IsActive", new System.Drawing.Icon[] { Icons.CheckMark0, Icons.CheckMark1 }));
			// SqlUsers returns Id as its first column, which the edit and delete handlers read as
			// SelectedRow[0].
			users.SetSql(SqlUsers());
			groupBox.Controls.Add(users);
			var panel = new Panel(new VLayoutEngine());
			panel.Margin += new Padding(Metrics.EmSize50, 0, 0, 0);
			var insertUser = new Button("Įrašymas");
			insertUser.Dock = DockStyle.Fill;
			insertUser.Click += insertUser_Click;
			// The dialog's close button is aligned to the first action button.
			CloseButtonAlignTo = insertUser;
			panel.Controls.Add(insertUser);
			var editUser = new Button("Koregavimas");
			editUser.Dock = DockStyle.Fill;
			editUser.Click += editUser_Click;
			panel.Controls.Add(editUser);
			var deleteUser = new Button("Panaikinimas");
			deleteUser.Dock = DockStyle.Fill;
			deleteUser.Click += deleteUser_Click;
			panel.Controls.Add(deleteUser);
			groupBox.Controls.Add(panel);
			this.Controls.Add(groupBox);
			this.ResumeLayout();
		}
		void insertUser_Click(object sender, EventArgs e)
		{
			// Set only after the dialog returns OK, so a cancel or an error leaves the grid as it
			// is.
			var requeryGrid = false;
			try
			{
				if (new UsersEdit(dbName, null).ShowDialog() != DialogResult.OK) return;
				requeryGrid = true;
			}
			catch (Exception x) { x.ShowError(); }
			finally { if (requeryGrid) users.Requery(); }
		}
		void editUser_Click(object sender, EventArgs e)
		{
			var requeryGrid = false;
			try
			{
				// Edit needs a selected row; without one the click does nothing and the grid is
				// not requeried.
				if (users.SelectedRow == null) return;
				if (new UsersEdit(dbName, users.SelectedRow[0].ToString()).ShowDialog() != DialogResult.OK) return;
				requeryGrid = true;
			}
			catch (Exception x) { x.ShowError(); }
			finally { if (requeryGrid) users.Requery(); }
		}
		void deleteUser_Click(object sender, EventArgs e)
		{
			var requeryGrid = false;
			try
			{
				if (users.SelectedRow == null) return;
				// After confirmation, the selected Id is passed through ToSql to spUserDel in the
				// chosen database.
				if (!"Ar tikrai norite panaikinti įrašą?".ShowQuestion()) return;

				"[{0}]..spUserDel {1}".Arguments(dbName.Replace("]", "]]"), users.SelectedRow[0].ToString().ToSql()).Execute(Main.Server);
				requeryGrid = true;
			}
			catch (Exception x) { x.ShowError(); }
			finally { if (requeryGrid) users.Requery(); }
		}
		string SqlUsers()
		{
			// Doubling each "]" keeps the database name inside its brackets, e.g. "a]b" becomes
			// [a]]b].
			return @"
					select T1.Id, T1.FllName, T2.Name RoleName, T1.IsActive
					from [{0}]..Users T1
						join [{0}]..vwRoles T2 on T2.Id = T1.Role
					order by T1.Id
				".Arguments(dbName.Replace("]", "]]"));
		}
	}
}
