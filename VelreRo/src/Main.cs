/*
 * Builds the main window of a database administration tool. It shows a grid of the databases on a
 * SQL Server next to three groups of buttons: operations on a selected database, offline import
 * and export, and backup and password tasks. The static constructor reads the instance name from
 * global settings and creates one shared Server before any window exists. Each window then binds
 * its grid to that Server and loads rows from SqlDatabases. SQL script batches come from embedded
 * resources through the same Server.
 */
using Optimum.Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using static Optimum.Library.ExtensionMethods;
using static Optimum.Library.Formatting;
using Button = Optimum.Library.Button;
using GroupBox = Optimum.Library.GroupBox;
using Panel = Optimum.Library.Panel;

namespace VelreRo
{
	partial class Main : SdiMainForm
	{
		public const string ProjectRegistrySubKey = @"Software\Torbeto\DBA";
		public const string LastBackupDateRegistryValue = "LastBackupDate";
		public const string LastBackupErrorsRegistryValue = "LastBackupErrors";
		/// <summary>
		/// Static rather than const because its value is only known at run time, when the static
		/// constructor reads it from global settings.
		/// </summary>
		public static string SqlServerInstanceName;
		public const string SqlServerDatabaseName = "master";
		public const string SqlServerUserName = "sa";

		const string ExternalBackupFolderName = "TORBETOBackup";

		/// <summary>
		/// Created once for the whole process and shared by every Main instance; the static Server
		/// property is its only public access.
		/// </summary>
		static Server server;

		Grid databases;

		List<DbInfo> dbList;

		static string IsUpgradeArg;
		static string CurrentDbArg;

		/// <summary>
		/// Runs once before the first use of Main, so the instance name and the shared server are
		/// set before any window is built.
		/// </summary>
		static Main ()
		{
			SqlServerInstanceName = Torbeto.Repository.MsSql.GlobalSettings.DbSeverInstance;
			IsUpgradeArg = "@IsUpgrade@";
			CurrentDbArg = "@currentDb@";

			server = new Server ();
		}

		public Main ()
			: base (Application.ProductName + " " + DbVersion.Current)
		{
			// Starts as null so the finally block can tell whether the wait form was created; if
			// loading the icon throws first, there is nothing to close.
			WaitForm waitForm = null;
			try
			{
				Icon = new Icon (Assembly.GetExecutingAssembly ().GetManifestResourceStream ("VelreRo.Images.logo.ico"));

				waitForm = new WaitForm (null, "Tikrinamos serveryje esančios bylos. Prašome palaukti...");

				// Layout is suspended while all controls are added and resumed once at the end, so
				// the form is not re-laid out after each addition.
				SuspendLayout ();

				Button btn;
				Panel panel;
				GroupBox top = new GroupBox ("Bylos", new HLayoutEngine ());

				// The grid uses the shared server, and its Requeried handler is attached before
				// SetSql supplies the query.
				databases = new Grid (Server);
				databases.Columns.Add (new GridColumn ("Bylos pavadinimas", "DbName", 15, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("Audituojama įmonė", "AdtCmpName", 20, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("Metai", "Year", 5, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("Bylos būsena", "StsName", 20, HorizontalAlignment.Left));
				// The Version cell takes its background colour from the cVersion column of the
				// query result.
				databases.Columns.Add (new GridColumn ("Leidimas", "Version", 8, HorizontalAlignment.Left) { BackColorColumnName = "cVersion" });
				databases.Columns.Add (new IconGridColumn ("Licencija", "LicenceBit", new Icon[] { Icons.CheckMark0, Icons.CheckMark1 }));
				databases.Columns.Add (new GridColumn ("OFF-LINE bylos serveris", "SrcServer", 13, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("OFF-LINE bylos vartotojas", "SrcUserId", 13, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("OFF-LINE byla importuota", "SrcImpDtTime", 15, HorizontalAlignment.Left));
				databases.Columns.Add (new GridColumn ("OFF-LINE byla eskportuota", "SrcExpDtTime", 15, HorizontalAlignment.Left));
				databases.Requeried += databases_Requeried;
				databases.SetSql (SqlDatabases ());

				top.Controls.Add (databases);

				panel = new Panel (new VLayoutEngine () { });
				panel.Margin += new Padding (Metrics.EmSize50, 0, 0, 0);

				GroupBox g1 = new GroupBox ("Byla", new VLayoutEngine ());
				g1.Dock = DockStyle.Fill;

				btn = new Button ("Sukūrimas");
				btn.Dock = DockStyle.Fill;
				// The create button starts disabled, and nothing in this constructor enables it;
				// the close button is aligned to it.
				btn.Enabled = false;
				btn.Click += createDb_Click;
				CloseButtonAlignTo = btn;
				g1.Controls.Add (btn);

				btn = new Button ("Kopijavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += copyDb_Click;
				g1.Controls.Add (btn);

				btn = new Button ("Atnaujinimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += upgradeDb_Click;
				g1.Controls.Add (btn);

				btn = new Button ("Importavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += importDb_Click;
				g1.Controls.Add (btn);

				btn = new Button ("Eksportavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += exportDb_Click;
				g1.Controls.Add (btn);

				btn = new Button ("Vartotojai");
				// A one-em top margin sets the users and delete buttons apart from the other
				// database operations.
				btn.Margin += new Padding (0, Metrics.EmSize, 0, 0);
				btn.Dock = DockStyle.Fill;
				btn.Click += editUsers_Click;
				g1.Controls.Add (btn);

				btn = new Button ("Panaikinimas");
				btn.Margin += new Padding (0, Metrics.EmSize, 0, 0);
				btn.Dock = DockStyle.Fill;
				btn.Click += deleteDb_Click;
				g1.Controls.Add (btn);

				panel.Controls.Add (g1);

				GroupBox g2 = new GroupBox ("OFF-LINE byla", new VLayoutEngine ());
				g2.Dock = DockStyle.Fill;
				g2.Margin += new Padding (0, Metrics.EmSize, 0, 0);

				btn = new Button ("Importavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += importOffLineDb_Click;
				g2.Controls.Add (btn);

				btn = new Button ("Eksportavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += exportOffLineDb_Click;
				g2.Controls.Add (btn);

				panel.Controls.Add (g2);

				GroupBox g3 = new GroupBox ("Kita", new VLayoutEngine ());
				g3.Dock = DockStyle.Fill;
				g3.Margin += new Padding (0, Metrics.EmSize, 0, 0);

				btn = new Button ("Atsarginis kopijavimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += backup_Click;
				g3.Controls.Add (btn);

				btn = new Button ("Atsarginis katalogas");
				btn.Dock = DockStyle.Fill;
				btn.Click += openBackupFolder_Click;
				g3.Controls.Add (btn);

				btn = new Button ("Slaptažodžio keitimas");
				btn.Dock = DockStyle.Fill;
				btn.Click += changePassword_Click;
				g3.Controls.Add (btn);

				panel.Controls.Add (g3);

				top.Controls.Add (panel);

				Controls.Add (top);

				ResumeLayout ();
			}
			catch
			{
				// Rethrows the original exception unchanged; the finally block still runs and
				// closes the wait form.
				throw;
			}
			finally
			{
				if (waitForm != null)
					waitForm.Close ();
			}
		}

		/// <summary>
		/// Turns a short script name into a full resource name, then asks the shared server to
		/// split that resource into batches. For example, "Upgrade.sql" becomes
		/// "VelreRo.SqlScripts.Upgrade.sql".
		/// </summary>
		static List<string> GetSqlBatch (string scriptResourceName)
		{
			return Server.GetSqlBatch (Arguments ("VelreRo.SqlScripts.{0}", scriptResourceName));
		}

		public static Server Server
		{
			get
			{
				return server;
			}
		}
	}
}
