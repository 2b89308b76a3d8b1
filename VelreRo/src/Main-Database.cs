/*
 * Manages the SQL Server databases on `Server` from the main form: it lists them, creates, copies,
 * upgrades, deletes, imports and exports them, moves off-line copies between servers and makes
 * zipped backups. Click handlers take the selected `DbInfo` from `dbList`, check its version,
 * status and source server, and show a dialog. They then call worker methods that build an ordered
 * list of T-SQL batches for `Server.Execute`. Copy, upgrade and off-line import all build a
 * scratch database `X` from the setup scripts and fill it from the source. They back `X` up to
 * `X.bck`, restore it under the target name and drop `X`. `dbList` is rebuilt whenever the grid
 * requeries, so handlers requery after any change.
 */
using Ionic.Zlib;
using Ionic.Zip;
using Newtonsoft.Json;
using Optimum.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static Optimum.Library.ExtensionMethods;
using static Optimum.Library.Formatting;
using Domain = Torbeto.Domain;

namespace VelreRo
{
	partial class Main : SdiMainForm
	{
		/// <summary>
		/// Decrypts the stored licence text, deserializes it as JSON and returns true only if the
		/// result is non-null and every field equals the matching value passed in. Any exception,
		/// such as a failed decrypt or malformed JSON, yields false. Nullable arguments compare as
		/// C# lifted equality: a null `dateOfIssue` matches only a null licence date, and a null
		/// `year` never matches.
		/// </summary>
		public bool HasActiveFileLicence (string licenceNo, DateTime? dateOfIssue, DateTime? validUntil,
			string adtCmpCode, string adtCmpName, string fileName, int? year, string clnCmpName, string licence)
		{
			bool result = false;
			try
			{
				// Decryption runs before deserialization, so the JSON parser sees only the
				// decrypted text.
				var fileLicence = JsonConvert.DeserializeObject<Domain.Cryptography.FileLicenceView>
					(Domain.Cryptography.CryptographyService.Decrypt(licence));
				// `year` is compared with the year part of `AdtYear`, so the whole date in the
				// licence is not checked.
				if (fileLicence != null && licenceNo == fileLicence.LicenseNo &&
					dateOfIssue == fileLicence.DateOfIssue &&
					validUntil == fileLicence.ValidUntil &&
					adtCmpCode == fileLicence.AdtCmpCode &&
					adtCmpName == fileLicence.AdtCmpName &&
					fileName == fileLicence.AdtFileName &&
					year == fileLicence.AdtYear.Year &&
					clnCmpName == fileLicence.ClientCompanyName)
				{
					result = true;
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs after the grid reloads its `DataTable` from the server. It recomputes each row's
		/// licence flag in code and then rebuilds `dbList` in the same row order. Other handlers
		/// read `dbList[databases.CurrentRow.Index]`, so the list position must stay aligned with
		/// the grid row position.
		/// </summary>
		void databases_Requeried (object sender, EventArgs e)
		{
			try
			{
				var dt = databases.DataSource as DataTable;

				foreach (DataRow row in dt.Rows)
				{
					// Each licence column is passed as it stands to `HasActiveFileLicence`; this
					// uses the library `ToDateTime` and `ToInt` conversions for the nullable date
					// and year columns.
					var hasActiveLicence = HasActiveFileLicence (row["LicenceNo"].ToString (), row["DateOfIssue"].ToDateTime (), row["ValidUntil"].ToDateTime (), row["AdtCmpCode"].ToString (),
						row["AdtCmpName"].ToString (), row["DbName"].ToString (), row["Year"].ToInt (), row["ClnCmpName"].ToString (), row["Licence"].ToString ());
					// Overwrites the `LicenceBit` column that the SQL listing already filled, so
					// the decrypted-licence check decides what the grid shows.
					row["LicenceBit"] = hasActiveLicence;
				}

				// Only name, version, status and source-server fields are carried into `DbInfo`.
				// An empty `SrcServer` is what the other handlers treat as a local, non-off-line
				// database.
				dbList = dt.AsEnumerable ()
					.Select (row =>
					{
						return new DbInfo ()
						{
							Name = row["DbName"].ToString (),
							Version = row["Version"].ToString (),
							Status = DbInfo.Object2DbStatus (row["Status"]),
							SrcServer = row["SrcServer"].ToString (),
							SrcUserId = row["SrcUserId"].ToString ()
						};
					}).ToList ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void createDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				DbInfo dbInfo = new DbInfo ();
				// `CreateDb` fills `dbInfo.Name`; a cancelled dialog returns before any server
				// work and without a requery.
				if (new CreateDb (dbInfo).ShowDialog () != DialogResult.OK)
					return;

				// Set just before the server work, so the grid is requeried even when creation
				// fails partway, but not after a cancel.
				refresh = true;

				CreateDb (dbInfo.Name);

				Arguments ("Byla \"{0}\" sukurta sėkmingai.", dbInfo.Name).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				// Requerying rebuilds `dbList`, keeping its indexes in line with the new grid
				// rows.
				if (refresh)
					databases.Requery ();
			}
		}

		void copyDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				if (databases.CurrentRow == null)
					return;

				// Uses the grid row index directly as the `dbList` index.
				DbInfo sourceDbInfo = dbList[databases.CurrentRow.Index];

				// Only versions in `Copyable` can be copied, and off-line databases (non-empty
				// `SrcServer`) are refused. `CopyDb` repeats both checks.
				if (!DbVersion.Copyable.Contains (sourceDbInfo.Version))
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas netinkamas kopijavimui.", sourceDbInfo.Name));
				if (sourceDbInfo.SrcServer != "")
					throw new Exception (Arguments ("Byla \"{0}\" yra OFF-LINE byla.", sourceDbInfo.Name));

				DbInfo destinationDbInfo = new DbInfo ();
				if (new CopyDb (sourceDbInfo, destinationDbInfo).ShowDialog () != DialogResult.OK)
					return;

				refresh = true;

				CopyDb (sourceDbInfo, destinationDbInfo);

				Arguments ("Byla \"{0}\" sėkmingai nukopijuota į bylą \"{1}\".", sourceDbInfo.Name, destinationDbInfo.Name).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		/// <summary>
		/// Opens a two-item drop-down under the clicked control that offers upgrading the selected
		/// database or all eligible ones. Each item routes to its own handler.
		/// </summary>
		void upgradeDb_Click (object sender, EventArgs e)
		{
			try
			{
				ContextMenuStrip cms = new ContextMenuStrip ();
				ToolStripMenuItem miOne = new ToolStripMenuItem ("Viena byla");
				miOne.Click += upgradeOne_Click;
				miOne.Image = Icons.Database.ToBitmap ();
				cms.Items.Add (miOne);
				ToolStripMenuItem miAll = new ToolStripMenuItem ("Visos bylos");
				miAll.Click += upgradeAll_Click;
				miAll.Image = Icons.Databases.ToBitmap ();
				cms.Items.Add (miAll);
				// The menu is placed at the control's lower-left corner, one pixel in and two
				// pixels above its bottom edge.
				cms.Show (sender as Control, new Point (1, (sender as Control).Height - 2));
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void upgradeOne_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				if (databases.CurrentRow == null)
					return;

				DbInfo sourceDbInfo = dbList[databases.CurrentRow.Index];

				// A database may be upgraded if its version is in either `Copyable` or
				// `Upgradable`, it is not closed and it is local. `UpgradeDb` checks the same
				// rules again.
				if (!DbVersion.Copyable.Contains (sourceDbInfo.Version) &&
					!DbVersion.Upgradable.Contains (sourceDbInfo.Version))
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas netinkamas atnaujinimui.", sourceDbInfo.Name));
				if (sourceDbInfo.Status == DbStatus.Closed)
					throw new Exception (Arguments ("Byla \"{0}\" yra uždaryta.", sourceDbInfo.Name));
				if (sourceDbInfo.SrcServer != "")
					throw new Exception (Arguments ("Byla \"{0}\" yra OFF-LINE byla.", sourceDbInfo.Name));

				if (!Arguments ("Ar tikrai norite atnaujinti bylą \"{0}\"?", sourceDbInfo.Name).ShowQuestion ())
					return;

				refresh = true;

				UpgradeDb (sourceDbInfo);

				Arguments ("Byla \"{0}\" sėkmingai atnaujinta į leidimą {1}.", sourceDbInfo.Name, DbVersion.Current).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void upgradeAll_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				// The filter also skips databases already at `DbVersion.Current`. The query is
				// lazy, so `Count()` and the loop each re-enumerate `dbList`; the list is not
				// replaced until the requery in `finally`, so the counts stay equal.
				var upgradableDbList = dbList.Where (x =>
					(x.Version != DbVersion.Current && (DbVersion.Copyable.Contains (x.Version) || DbVersion.Upgradable.Contains (x.Version))) && x.Status != DbStatus.Closed && x.SrcServer == "");
				if (upgradableDbList.Count () == 0)
					throw new Exception ("Nėra bylų, kurias galima būtų atnaujinti.");
				if (!Arguments ("Atnaujintinų bylų skaičius: {0}.\r\n\r\nAr tikrai norite atnaujinti visas bylas?", upgradableDbList.Count ()).ShowQuestion ())
					return;

				refresh = true;
				// Upgrades run one after another. An exception stops the loop, leaves earlier
				// databases upgraded and skips the success message.
				foreach (DbInfo sourceDbInfo in upgradableDbList)
					UpgradeDb (sourceDbInfo);

				Arguments ("Visos bylos atnaujintos sėkmingai.\r\n\r\nAtnaujintų bylų skaičius: {0}.", upgradableDbList.Count ()).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void importDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				var importDb = new ImportDb ();
				if (importDb.ShowDialog () != DialogResult.OK)
					return;

				var dbInfo = new DbInfo ();
				dbInfo.Name = importDb.dbName.Text;
				dbInfo.Version = DbVersion.Current;
				dbInfo.SrcServer = "";

				refresh = true;

				// Restores the chosen backup file under the new name, moving the logical files
				// `Data` and `Log` into the server data folder. Single quotes in the path are
				// doubled for the T-SQL string literal, and `replace` overwrites an existing
				// database of that name.
				Arguments ("restore database {0} from disk = '{1}' with move 'Data' to '{2}\\{0}.mdf', move 'Log' to '{2}\\{0}.ldf', replace",
					dbInfo.Name, importDb.fileName.Text.Replace ("'", "''"), Server.DataFolder).Execute (Server);
				Arguments (" use [{0}]", dbInfo.Name).Execute (Server);

				// Builds one `CREATE LOGIN` statement for each SQL, Windows or group database
				// principal above id 4 whose SID has no server login and whose name is not already
				// a server login. Each login's password is set to its own name.
				var comm = Arguments (@"
                        select 
	                        'CREATE LOGIN ['+dp.name+'] WITH PASSWORD=N''' + dp.name + ''', DEFAULT_DATABASE=[master], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF'  command
                        from   
                            sys.database_principals dp
                            left join sys.server_principals sp on dp.sid = sp.sid
                        where
                            dp.type in ('S','U','G')
                            and dp.principal_id >4
	                        and sp.name is null
	                        and dp.name not in
	                        (
		                        select name from sys.server_principals
	                        )
                        order by sp.name
                ", dbInfo.Name).GetDataTable (Server);

				// Builds `ALTER USER ... WITH LOGIN` statements that map each unmatched database
				// user to the server login of the same name. It uses the same filter as the
				// previous query, minus the name check, so users whose login already exists are
				// remapped too.
				var logins = Arguments (@"
                        select
	                        'ALTER USER [' + dp.name  + '] WITH LOGIN= [' + dp.name +']'  command
                        from   
                            sys.database_principals dp
                            left join sys.server_principals sp on dp.sid = sp.sid
                        where
                            dp.type in ('S','U','G')
                            and dp.principal_id >4
	                        and sp.name is null
                        order by sp.name
                ", dbInfo.Name).GetDataTable (Server);

				// Logins are created first and users remapped after, because `ALTER USER` needs
				// the login to exist. The batch ends by switching back to `master`.
				List<string> commands = new List<string> ();
				if (comm.Rows.Count > 0)
					foreach (DataRow day in comm.Rows)
					{
						commands.Add (day["command"].ToStr ());
					}
				if (logins.Rows.Count > 0)
					foreach (DataRow dr in logins.Rows)
					{
						commands.Add (dr["command"].ToStr ());
					}
				commands.Add ("use [master]");
				Server.Execute (commands);

				Arguments ("Byla \"{0}\" importuota sėkmingai.", dbInfo.Name).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void exportDb_Click (object sender, EventArgs e)
		{
			try
			{
				if (databases.CurrentRow == null)
					return;

				DbInfo dbInfo = dbList[databases.CurrentRow.Index];

				ExportDb exportDb = new ExportDb (dbInfo);
				if (exportDb.ShowDialog () != DialogResult.OK)
					return;

				// Backs up the selected database to the chosen path, doubling single quotes for
				// the T-SQL literal.
				Arguments ("backup database {0} to disk = '{1}'", dbInfo.Name, exportDb.fileName.Text.Replace ("'", "''")).Execute (Server);

				Arguments ("Byla \"{0}\" eksportuota sėkmingai.", dbInfo.Name).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void editUsers_Click (object sender, EventArgs e)
		{
			try
			{
				if (databases.CurrentRow == null)
					return;

				DbInfo dbInfo = dbList[databases.CurrentRow.Index];

				// User editing is allowed only on databases already at `DbVersion.Current`.
				if (dbInfo.Version != DbVersion.Current)
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas nėra {1}.", dbInfo.Name, DbVersion.Current));

				new Users (dbInfo.Name).ShowDialog ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void deleteDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				if (databases.CurrentRow == null)
					return;

				DbInfo dbInfo = dbList[databases.CurrentRow.Index];

				if (!Arguments ("Ar tikrai norite panaikinti bylą \"{0}\"?", dbInfo.Name).ShowWarningQuestion ())
					return;

				refresh = true;

				// `single_user with rollback immediate` ends other sessions and rolls back their
				// work, so the following `drop database` is not blocked by open connections.
				Arguments ("alter database {0} set single_user with rollback immediate", dbInfo.Name).Execute (Server);
				Arguments ("drop database {0}", dbInfo.Name).Execute (Server);

				Arguments ("Byla \"{0}\" panaikinta sėkmingai.", dbInfo.Name).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void importOffLineDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				ImportOffLineDb importOffLineDb = new ImportOffLineDb ();
				if (importOffLineDb.ShowDialog () != DialogResult.OK)
					return;

				refresh = true;

				// The off-line database is imported under the same name it has on the source
				// server.
				ImportOffLineDb (importOffLineDb.serverName.Text, importOffLineDb.dbName.Text, importOffLineDb.userName.Text, importOffLineDb.userPassword.Text);

				Arguments ("OFF-LINE byla \"{0}\" importuota sėkmingai.", importOffLineDb.dbName.Text).ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void exportOffLineDb_Click (object sender, EventArgs e)
		{
			bool refresh = false;
			try
			{
				if (databases.CurrentRow == null)
					return;

				DbInfo dbInfo = dbList[databases.CurrentRow.Index];

				// Exporting back needs a current-version database that came from another server.
				if (dbInfo.Version != DbVersion.Current)
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas netinkamas eksportavimui.", dbInfo.Name));
				if (dbInfo.SrcServer == "")
					throw new Exception (Arguments ("Byla \"{0}\" nėra OFF-LINE byla.", dbInfo.Name));

				var exportOffLineDb = new ExportOffLineDb (dbInfo.SrcServer, dbInfo.Name, dbInfo.SrcUserId);
				if (exportOffLineDb.ShowDialog () != DialogResult.OK)
					return;

				refresh = true;

				// The whole command list built by `SqlExportOffLineDb` runs through
				// `GetDataTable`. The last batch returns the local changes that could not be
				// exported. No rows means full success; otherwise those rows are shown in the log
				// dialog.
				var dt = Server.GetDataTable
					(SqlExportOffLineDb (dbInfo.SrcServer, dbInfo.Name, dbInfo.SrcUserId, exportOffLineDb.userPassword.Text));
				if (dt.Rows.Count == 0)
					Arguments ("OFF-LINE byla \"{0}\" eksportuota sėkmingai.", dbInfo.Name).ShowInformation ();
				else
					new ExportDbLog (dt).ShowDialog ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
			finally
			{
				if (refresh)
					databases.Requery ();
			}
		}

		void backup_Click (object sender, EventArgs e)
		{
			try
			{
				if (dbList.Count () == 0)
					throw new Exception ("Serveryje nėra bylų.");

				if (!"Ar tikrai norite atlikti atsarginį bylų kopijavimą?".ShowQuestion ())
					return;

				Backup ();

				"Atsarginis bylų kopijavimas atliktas sėkmingai.".ShowInformation ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void openBackupFolder_Click (object sender, EventArgs e)
		{
			try
			{
				Process.Start ("Explorer.exe", Server.BackupFolder);
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		void changePassword_Click (object sender, EventArgs e)
		{
			try
			{
				new ChangePassword ().ShowDialog ();
			}
			catch (Exception err)
			{
				err.ShowError ();
			}
		}

		/// <summary>
		/// Backs up every listed database to `&lt;name&gt;.bck` in the backup folder and packs them
		/// into a zip named by day of month, then deletes the `.bck` files. It then copies every
		/// zip in the backup folder to each ready drive that has the external backup folder at its
		/// root. It does nothing when `dbList` is empty.
		/// </summary>
		public void Backup ()
		{
			if (dbList.Count () == 0)
				return;

			// Lazy projection: each enumeration below builds fresh `FileInfo` objects, so `Exists`
			// is read at that moment.
			var srcBackupFileList = dbList.Select (x => new FileInfo (Arguments ("{1}\\{0}.bck", x.Name, Server.BackupFolder)));
			foreach (var srcBackupFile in srcBackupFileList)
			{
				// An existing `.bck` file stops the whole backup before anything runs on the
				// server.
				if (srcBackupFile.Exists)
					throw new Exception (Arguments ("Diske yra byla \"{0}\".", srcBackupFile.FullName));
			}

			var commands = new List<string> ();
			foreach (var dbInfo in dbList)
			{
				commands.Add (Arguments ("backup database {0} to disk = '{1}\\{0}.bck'", dbInfo.Name, Server.BackupFolder));
			}
			Server.Execute (commands);

			// Day of month padded to two digits (day 7 gives `07.zip`), so a zip from the same day
			// number of an earlier month is deleted and replaced below.
			var tempDestBackupFilePath = Arguments ("{1}\\{0:D2}.zip", DateTime.Now.Day, Server.BackupFolder);

			var tempDestBackupFile = new FileInfo (tempDestBackupFilePath);
			if (tempDestBackupFile.Exists)
				tempDestBackupFile.Delete ();

			// Each `.bck` is stored at the root of the archive because the directory-in-archive
			// argument is empty.
			var zipFile = new ZipFile (tempDestBackupFile.FullName);
			zipFile.CompressionLevel = CompressionLevel.Level2;
			foreach (var file in srcBackupFileList)
			{
				zipFile.AddFile (file.FullName, "");
			}
			zipFile.Save ();

			// The `.bck` files are removed only after `Save` succeeds.
			foreach (var file in srcBackupFileList)
			{
				file.Delete ();
			}

			// Collects every zip in the backup folder, including those from earlier days, plus any
			// others there, such as the dated upgrade archives.
			var destBackupFileList = new DirectoryInfo (Server.BackupFolder).GetFiles ("*.zip");

			// Every drive whose `IsReady` is true is checked, whatever its drive type; only those
			// holding the external backup folder receive copies.
			var removableDrives = DriveInfo.GetDrives ().Where (x => x.IsReady);

			foreach (var drive in removableDrives)
			{
				var externalBackupFolder = new DirectoryInfo (Arguments ("{0}{1}", drive.RootDirectory.FullName, ExternalBackupFolderName));
				if (externalBackupFolder.Exists)
				{
					foreach (var point in destBackupFileList)
					{
						var destZip = new FileInfo (Arguments ("{0}\\{1}", externalBackupFolder.FullName, point.Name));
						// A zip is copied when the target is missing or its creation time differs;
						// `CopyTo` overwrites an existing file.
						if (!destZip.Exists || destZip.CreationTime != point.CreationTime)
						{
							point.CopyTo (destZip.FullName, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates an empty database in the data folder, switches to it and runs the setup scripts
		/// in a fixed order: data types first, then schema, then seed data. All batches go to one
		/// `Execute` call. `finally` switches the connection back to `master` whether or not the
		/// run succeeds.
		/// </summary>
		void CreateDb (string dbName)
		{
			try
			{
				var commands = new List<string> ();
				commands.Add (SqlCreateDatabase (dbName, Server.DataFolder));
				commands.Add (Arguments ("use {0}", dbName));
				commands.AddRange (GetSqlBatch ("Datatypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup01.sql"));
				commands.AddRange (GetSqlBatch ("Setup01-Other.sql"));
				commands.AddRange (GetSqlBatch ("Setup02.sql"));
				commands.AddRange (GetSqlBatch ("Setup03.sql"));
				commands.AddRange (GetSqlBatch ("Setup03-Log.sql"));
				commands.AddRange (GetSqlBatch ("Setup04.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-01-IntCstData.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-02-CstBsnInfo.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-03-PsbDoAdtEstimations.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-04-AdtConclusions.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-05-DocGroups.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-06-CnsDtTypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-07-Documents.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-08-AdtFields.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-09-AdtPrgSmmTypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-10-Assertions.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-11-Questionaires.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-12-SgnLvlGroups.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-13-AdtProcedures.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-14-SgnDstEvaluations.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-15-BlnProfit.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-16-Accounts.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-17-SgnDstEvlItems.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-18-Summary&Assertions.sql"));
				commands.AddRange (GetSqlBatch ("Setup05-19-Settings.sql"));
				Server.Execute (commands);
			}
			finally
			{
				Server.Execute ("use master");
			}
		}

		/// <summary>
		/// Copies a local database by building a fresh scratch database `X` from the schema scripts
		/// and filling it through `Copy.sql`. It then runs the remaining setup and resets user
		/// rights. After that it backs `X` up to `X.bck`, restores that backup under the
		/// destination name and drops `X`.
		/// </summary>
		void CopyDb (DbInfo source, DbInfo destination)
		{
			try
			{
				if (!DbVersion.Copyable.Contains (source.Version))
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas netinkamas kopijavimui.", source.Name));
				if (source.SrcServer != "")
					throw new Exception (Arguments ("Byla \"{0}\" yra OFF-LINE byla.", source.Name));

				// The scratch backup path is fixed. If `X.bck` is left from an earlier run, the
				// copy stops here until the file is removed.
				var tempBackupFile = new FileInfo (Arguments ("{0}\\X.bck", Server.BackupFolder));
				if (tempBackupFile.Exists)
					throw new Exception (Arguments ("Diske yra byla \"{0}\".", tempBackupFile.FullName));

				var commands = new List<string> ();

				// The `X` database is created with the same logical file names `Data` and `Log`
				// that the later `restore ... move` clauses refer to.
				var s = SqlCreateDatabase ("X", Server.DataFolder);
				commands.Add (s);

				s = "use X";
				commands.Add (s);

				commands.AddRange (GetSqlBatch ("Datatypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup01.sql"));
				commands.AddRange (GetSqlBatch ("Setup01-Other.sql"));
				commands.AddRange (GetSqlBatch ("Setup02.sql"));

				// `Copy.sql` is formatted with `{0}` as the source prefix and `{1}` as the scratch
				// prefix. For source `Audit`, `{0}Users` becomes `Audit..Users` and `{1}Users`
				// becomes `X..Users`. `IsUpgradeArg` is set to `0` and `CurrentDbArg` becomes the
				// source name.
				var sqlBatch = GetSqlBatch ("Copy.sql");
				for (int i = 0; i < sqlBatch.Count; i += 1)
					sqlBatch[i] = Arguments (sqlBatch[i], source.Name + "..", "X..").Replace (IsUpgradeArg, "0").Replace (CurrentDbArg, source.Name);
				commands.AddRange (sqlBatch);

				commands.AddRange (GetSqlBatch ("Setup03.sql"));
				commands.AddRange (GetSqlBatch ("Setup03-Log.sql"));
				commands.AddRange (GetSqlBatch ("Setup04.sql"));

				// Runs `spUserUpd` again for every user in the new database. The batch appears
				// after `Setup04.sql`, so it runs once the setup scripts have completed.
				commands.Add (SqlResetUserRights ());

				s = "use master";
				commands.Add (s);

				// The backup of `X` is restored under the destination name with `replace`, so an
				// existing database of that name is overwritten.
				s = Arguments ("backup database X to disk = '{0}\\X.bck'", Server.BackupFolder);
				commands.Add (s);

				s = Arguments ("restore database {0} from disk = '{2}\\X.bck' with move 'Data' to '{1}\\{0}.mdf', move 'Log' to '{1}\\{0}.ldf', replace",
					 destination.Name, Server.DataFolder, Server.BackupFolder);
				commands.Add (s);

				s = "drop database X";
				commands.Add (s);

				Server.Execute (commands);

				tempBackupFile.Delete ();
			}
			finally
			{
				Server.Execute ("use master");
			}
		}

		/// <summary>
		/// Rebuilds a local database at the current version. It builds `X` from the schema scripts
		/// and fills it from the database, using `Copy.sql` for copyable versions and `Upgrade.sql`
		/// for upgradable ones. It backs up the original to `&lt;name&gt;.bck` and restores `X`
		/// over the original. Finally it stores the original's backup in the dated archive and
		/// deletes the `.bck`.
		/// </summary>
		void UpgradeDb (DbInfo dbInfo)
		{
			try
			{
				var commands = new List<string> ();

				// `true` selects `Copy.sql` and `false` selects `Upgrade.sql`; any other version
				// is rejected.
				bool isCopyPartDisabled;
				if (DbVersion.Copyable.Contains (dbInfo.Version))
					isCopyPartDisabled = true;
				else if (DbVersion.Upgradable.Contains (dbInfo.Version))
					isCopyPartDisabled = false;
				else
					throw new Exception (Arguments ("Bylos \"{0}\" leidimas netinkamas atnaujinimui.", dbInfo.Name));

				if (dbInfo.Status == DbStatus.Closed)
					throw new Exception (Arguments ("Byla \"{0}\" yra uždaryta.", dbInfo.Name));
				if (dbInfo.SrcServer != "")
					throw new Exception (Arguments ("Byla \"{0}\" yra OFF-LINE byla.", dbInfo.Name));

				// Both the scratch backup and the database's own `.bck` must be absent before any
				// command runs.
				var tempBackupFile = new FileInfo (Arguments ("{0}\\X.bck", Server.BackupFolder));
				if (tempBackupFile.Exists)
					throw new Exception (Arguments ("Diske yra byla \"{0}\".", tempBackupFile.FullName));

				var backupFile = new FileInfo (Arguments ("{0}\\{1}.bck", Server.BackupFolder, dbInfo.Name));
				if (backupFile.Exists)
					throw new Exception (Arguments ("Diske yra byla \"{0}\".", backupFile.FullName));

				// `restricted_user with rollback immediate` ends other sessions before the data is
				// read and the database is later overwritten.
				var s = Arguments ("alter database {0} set restricted_user with rollback immediate", dbInfo.Name);
				commands.Add (s);

				s = SqlCreateDatabase ("X", Server.DataFolder);
				commands.Add (s);

				s = "use X";
				commands.Add (s);

				commands.AddRange (GetSqlBatch ("Datatypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup01.sql"));
				commands.AddRange (GetSqlBatch ("Setup01-Other.sql"));
				commands.AddRange (GetSqlBatch ("Setup02.sql"));

				List<string> sqlBatch;
				if (isCopyPartDisabled)
					sqlBatch = GetSqlBatch ("Copy.sql");
				else
					sqlBatch = GetSqlBatch ("Upgrade.sql");

				// Same placeholder rules as in `CopyDb`, except `IsUpgradeArg` becomes `1` for
				// both scripts.
				for (int i = 0; i < sqlBatch.Count; i += 1)
					sqlBatch[i] = Arguments (sqlBatch[i], dbInfo.Name + "..", "X..").Replace (IsUpgradeArg, "1").Replace (CurrentDbArg, dbInfo.Name);
				commands.AddRange (sqlBatch);

				// `s` still holds `use X`, so this appends another switch to `X` before the
				// remaining setup scripts.
				commands.Add (s);

				commands.AddRange (GetSqlBatch ("Setup03.sql"));
				commands.AddRange (GetSqlBatch ("Setup03-Log.sql"));
				commands.AddRange (GetSqlBatch ("Setup04.sql"));

				// This rights reset calls `spUserUpd` with `1` as its last argument instead of a
				// stored `IsActive` value.
				commands.Add (SqlResetUserRightsOnlyUpgrade4_0 ());

				s = "use master";
				commands.Add (s);

				// The original is backed up before the restore below overwrites it; that file is
				// what `ArchiveBackup` keeps.
				s = Arguments ("backup database {0} to disk = '{1}\\{0}.bck'", dbInfo.Name, Server.BackupFolder);
				commands.Add (s);

				s = Arguments ("backup database X to disk = '{0}\\X.bck'", Server.BackupFolder);
				commands.Add (s);

				s = Arguments ("restore database {0} from disk = '{2}\\X.bck' with move 'Data' to '{1}\\{0}.mdf', move 'Log' to '{1}\\{0}.ldf', replace",
					dbInfo.Name, Server.DataFolder, Server.BackupFolder);
				commands.Add (s);

				s = "drop database X";
				commands.Add (s);

				Server.Execute (commands);

				tempBackupFile.Delete ();

				// Runs only after every batch succeeded; the original backup is then zipped and
				// its loose `.bck` removed.
				ArchiveBackup (backupFile.FullName);
				backupFile.Delete ();
			}
			finally
			{
				Server.Execute ("use master");
			}
		}

		/// <summary>
		/// Adds the backup file to a zip named after today's date and `DbVersion.Current`, opening
		/// the zip if it exists or creating it otherwise. Several upgrades on the same day go into
		/// one archive.
		/// </summary>
		void ArchiveBackup (string dbBckFullName)
		{
			ZipFile archive;
			var archiveFile = new FileInfo
				(Arguments ("{0}\\{1:yyyy.MM.dd}-{2}.zip", Server.BackupFolder, DateTime.Now, DbVersion.Current));

			if (archiveFile.Exists)
				archive = ZipFile.Read (archiveFile.FullName);
			else
				archive = new ZipFile (archiveFile.FullName);

			archive.CompressionLevel = CompressionLevel.Level2;
			// `UpdateFile` adds the entry or replaces an existing one of the same name, stored at
			// the archive root.
			archive.UpdateFile (dbBckFullName, "");
			archive.Save ();
		}

		/// <summary>
		/// Copies a database from another server into a local database of the same name. It
		/// replaces any linked server named `&lt;server&gt;\&lt;instance&gt;`, checks that the
		/// remote database exists and is at the current version, and builds `X` from it through
		/// `Copy.sql`. It then stamps `Settings` with its source and import time and restores `X`
		/// under the source database name.
		/// </summary>
		void ImportOffLineDb (string srcServer, string srcDatabase, string srcUser, string srcPassword)
		{
			try
			{
				var commands = new List<string> ();
				string s;

				var tempBackupFile = new FileInfo (Arguments ("{0}\\X.bck", Server.BackupFolder));
				if (tempBackupFile.Exists)
					throw new Exception (Arguments ("Diske yra byla \"{0}\".", tempBackupFile.FullName));

				// Drops any linked server of the same name with its login mappings, recreates it
				// and maps the local login to the remote user and password. Single quotes in the
				// user and password are doubled.
				s = Arguments (@"
						if exists (select * from sys.servers where name = '{0}')
							execute sp_dropserver '{0}', 'droplogins'

						execute sp_addlinkedserver '{0}'

						execute sp_addlinkedsrvlogin '{0}', 'false', '{1}', '{2}', '{3}'
					",
					srcServer + "\\" + SqlServerInstanceName, SqlServerUserName, srcUser.Replace ("'", "''"), srcPassword.Replace ("'", "''"));
				commands.Add (s);

				// `raiserror` with severity 16 makes the batch fail, so the rest of the import
				// does not run when the remote database is missing.
				s = Arguments (@"
						if not exists (select * from [{0}\{1}].master.sys.databases where name = '{2}')
							raiserror ('Serveryje ""{0}"" bylos ""{2}"" nėra.', 16, 1)
					", srcServer, SqlServerInstanceName, srcDatabase, DbVersion.Current);
				commands.Add (s);

				// Four-part prefix for the remote database: server `S`, database `D` gives
				// `[S\<instance>].D.dbo.`; it serves as both the `Copy.sql` source and
				// `CurrentDbArg`.
				string srcDbName = Arguments ("[{0}\\{1}].{2}.dbo.", srcServer, SqlServerInstanceName, srcDatabase);
				s = Arguments (@"
						if not exists (select * from {0}Settings where Version = '{1}')
							raiserror ('Bylos ""{2}"" leidimas netinkamas importavimui.', 16, 1)
					", srcDbName, DbVersion.Current, srcDatabase);
				commands.Add (s);

				s = SqlCreateDatabase ("X", Server.DataFolder);
				commands.Add (s);

				s = "use X";
				commands.Add (s);

				commands.AddRange (GetSqlBatch ("Datatypes.sql"));
				commands.AddRange (GetSqlBatch ("Setup01.sql"));
				commands.AddRange (GetSqlBatch ("Setup01-Other.sql"));
				commands.AddRange (GetSqlBatch ("Setup02.sql"));

				var sqlBatch = GetSqlBatch ("Copy.sql");
				for (int i = 0; i < sqlBatch.Count; i += 1)
					sqlBatch[i] = Arguments (sqlBatch[i], srcDbName, "X..").Replace (IsUpgradeArg, "0").Replace (CurrentDbArg, srcDbName);
				commands.AddRange (sqlBatch);

				commands.AddRange (GetSqlBatch ("Setup03.sql"));
				commands.AddRange (GetSqlBatch ("Setup03-Log.sql"));
				commands.AddRange (GetSqlBatch ("Setup04.sql"));

				commands.Add (SqlResetUserRights ());

				// Runs while still in `X`, so the source markers go into the copy. A non-empty
				// `SrcServer` is what later marks it as off-line, and `SrcImpDtTime` is the
				// baseline for the export checks.
				s = Arguments (@"
						update Settings
						set SrcServer = '{0}', SrcUserId = '{1}', SrcImpDtTime = getdate()
					", srcServer, srcUser.Replace ("'", "''"));
				commands.Add (s);

				s = "use master";
				commands.Add (s);

				s = Arguments ("backup database X to disk = '{0}\\X.bck'", Server.BackupFolder);
				commands.Add (s);

				// Restores under `srcDatabase` with `replace`, so a local database with that name
				// is overwritten.
				s = Arguments ("restore database {0} from disk = '{2}\\X.bck' with move 'Data' to '{1}\\{0}.mdf', move 'Log' to '{1}\\{0}.ldf', replace",
					srcDatabase, Server.DataFolder, Server.BackupFolder);
				commands.Add (s);

				s = "drop database X";
				commands.Add (s);

				Server.Execute (commands);

				tempBackupFile.Delete ();
			}
			finally
			{
				Server.Execute ("use master");
			}
		}

		/// <summary>
		/// Returns the T-SQL that lists every non-system database with its `Settings` fields and
		/// two computed columns. `StsName` is the status label, and `cVersion` is a row colour:
		/// null for the current version, yellow ARGB for copyable or upgradable versions and red
		/// ARGB for any other or missing version.
		/// </summary>
		string SqlDatabases ()
		{
			string availableVersions = null;
			// Builds a quoted, comma-separated list from the union of both version sets, without
			// duplicates. Versions `a` and `b` give `'a', 'b'`, which fills the `in (...)` test
			// below.
			foreach (string version in DbVersion.Copyable.Union (DbVersion.Upgradable))
			{
				if (availableVersions == null)
				    availableVersions = Arguments ("'{0}'", version);
				else
				    availableVersions += Arguments (", '{0}'", version);
			}

			// For each database, a row of nulls is inserted and then three dynamic updates are
			// tried against its `Settings` table. Each update sits in an empty catch, so a
			// database lacking the table or some columns keeps nulls for those fields. The second
			// update runs after the first and overwrites its values where it succeeds.
			return Arguments (@"
					declare @CDbName as sysname, @SQL varchar (max)

					create table #Databases
					(
						DbName sysname not null,
						AdtCmpName varchar (100) null,
						Year int null,
						Status int null,
						Version varchar (10) null,
						LicenceBit bit not null,
						SrcServer varchar (20) null,
						SrcUserId varchar (20) null,
						SrcImpDtTime datetime null,
						SrcExpDtTime datetime null,                        
                        LicenceNo varchar (300) null,
                        DateOfIssue datetime null,
                        ValidUntil datetime null,
                        AdtCmpCode varchar (200) null,
                        ClnCmpName varchar (100) null,                        
                        Licence varchar(4000) null
					)

					declare C cursor local static for
					select name 
					from sys.databases
					where name not in ('master', 'model', 'msdb', 'tempdb')

					open C

					fetch C into @CDbName

					while @@fetch_status = 0
					begin
						insert into #Databases (DbName, AdtCmpName, Year, Status, Version, LicenceBit, SrcServer, SrcUserId, SrcImpDtTime, SrcExpDtTime, LicenceNo, DateOfIssue, ValidUntil, AdtCmpCode, ClnCmpName, Licence)
						values (@CDbName, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null)


                        --version <= 12.4
                        set @SQL =
							'
								update T1
								set  T1.AdtCmpName = T2.ClnCmpName, T1.Status = T2.Status, T1.Version = T2.Version
								from #Databases T1, ' + @CDbName + '..Settings T2
								where T1.DbName = ''' + @CDbName + '''
							'

						begin try
							execute (@SQL)
						end try
						begin catch
						end catch

						set @SQL =
							'
								update T1
								set T1.AdtCmpName = T2.AdtCmpName, T1.Year = T2.Year, T1.Status = T2.Status, T1.Version = T2.Version,
									T1.LicenceBit = case when T2.AdtCmpName is null then 0 else 1 end,
                                    T1.LicenceNo = T2.LicenceNo, T1.DateOfIssue = T2.DateOfIssue, T1.ValidUntil = T2.ValidUntil,
                                    T1.AdtCmpCode = T2.AdtCmpCode, T1.ClnCmpName = T2.ClnCmpName, T1.Licence = T2.Licence
								from #Databases T1, ' + @CDbName + '..Settings T2
								where T1.DbName = ''' + @CDbName + '''
							'

						begin try
							execute (@SQL)
						end try
						begin catch
						end catch

						set @SQL =
							'
								update T1
								set T1.SrcServer = T2.SrcServer, T1.SrcUserId = T2.SrcUserId, T1.SrcImpDtTime = T2.SrcImpDtTime,
									T1.SrcExpDtTime = T2.SrcExpDtTime
								from #Databases T1, ' + @CDbName + '..Settings T2
								where T1.DbName = ''' + @CDbName + '''
							'

						begin try
							execute (@SQL)
						end try
						begin catch
						end catch

						fetch C into @CDbName
					end

					close C

					deallocate C

					select DbName, AdtCmpName, Year, Status, Version, LicenceBit, SrcServer, SrcUserId, SrcImpDtTime, SrcExpDtTime, 
                           LicenceNo, DateOfIssue, ValidUntil, AdtCmpCode, ClnCmpName, Licence,
						case Status
							when 0 then 'Ruošiama naudojimui'
							when 1 then 'Paruošta naudojimui'
							when 2 then 'Uždaryta'
							else null
						end StsName,
						case
							when Version is null then {3}	-- nenurodyta
							when Version = '{0}' then null	-- DbVersion.Current
							when Version in ({1}) then {2}	-- DbVersion.Copyable or DbVerion.Upgradable
							else {3}
						end cVersion                        
					from #Databases

					drop table #Databases
				", 
				DbVersion.Current, availableVersions, BackColors.Yellow.ToArgb (), BackColors.Red.ToArgb ());
		}

		/// <summary>
		/// Logical names `Data` and `Log` are fixed here. Every `restore ... with move 'Data' ...,
		/// move 'Log' ...` in this form depends on them.
		/// </summary>
		string SqlCreateDatabase (string dbName, string directoryPath)
		{
			// Sizes carry no unit, so SQL Server reads them as megabytes: a 10 MB data file
			// growing by 5 MB and a 5 MB log.
			return Arguments (@"
					create database {0} 
					on (name = Data, filename = '{1}\{0}.mdf', size = 10, filegrowth = 5) 
					log on (name = Log, filename = '{1}\{0}.ldf', size = 5)
				", dbName, directoryPath);
		}

		/// <summary>
		/// Walks the `Users` table in id order and calls `spUserUpd` with each user's stored name,
		/// role and active flag. Any error goes to `spErrorHandler`.
		/// </summary>
		string SqlResetUserRights ()
		{
			return @"
					begin try
						declare @CId dtUserId, @CFrsName dtFrsUsrName, @CLstName dtLstUsrName, @CRole dtRole, @IsActive dtBoolean

						declare C cursor local static for
						select Id, FrsName, LstName, Role, IsActive
						from Users
						order by Id

						open C

						fetch C
						into @CId, @CFrsName, @CLstName, @CRole, @IsActive

						while @@fetch_status = 0
						begin
							execute spUserUpd @CId, @CFrsName, @CLstName, @CRole, @IsActive

							fetch C
							into @CId, @CFrsName, @CLstName, @CRole, @IsActive
						end

						close C

						deallocate C
					end try
					begin catch
						execute spErrorHandler
					end catch
				";
		}

		/// <summary>
		/// Same walk as `SqlResetUserRights`, but it reads no `IsActive` column and passes `1` for
		/// every user.
		/// </summary>
		string SqlResetUserRightsOnlyUpgrade4_0 ()
		{
			return @"
					begin try
						declare @CId dtUserId, @CFrsName dtFrsUsrName, @CLstName dtLstUsrName, @CRole dtRole

						declare C cursor local static for
						select Id, FrsName, LstName, Role
						from Users
						order by Id

						open C

						fetch C
						into @CId, @CFrsName, @CLstName, @CRole

						while @@fetch_status = 0
						begin
							execute spUserUpd @CId, @CFrsName, @CLstName, @CRole, 1

							fetch C
							into @CId, @CFrsName, @CLstName, @CRole
						end

						close C

						deallocate C
					end try
					begin catch
						execute spErrorHandler
					end catch
				";
		}

		/// <summary>
		/// Only builds the export commands; the caller runs them. The `finally` below still
		/// executes `use master` on `Server` as soon as the list is returned. The first batches
		/// check the local off-line database and raise an error to stop the run. The last batch
		/// pushes local changes to the remote original and returns the changes that were not
		/// exported.
		/// </summary>
		List<string> SqlExportOffLineDb (string srcServer, string srcDatabase, string srcUser, string srcPassword)
		{
			try
			{
				var commands = new List<string> ();
				string s;

				// `srcDbName` is the local copy (`D.dbo.`) and `srcServerDbName` the remote
				// original (`[S\<instance>].D.dbo.`).
				var srcDbName = Arguments ("{0}.dbo.", srcDatabase);
				var srcServerDbName = Arguments ("[{0}\\{1}].{2}.dbo.", srcServer, SqlServerInstanceName, srcDatabase);

				// The local database must be off-line (has `SrcServer`) and not yet exported (no
				// `SrcExpDtTime`).
				s = Arguments (@"
						if (select SrcServer from {0}Settings) is null
							raiserror ('Nurodyta byla nėra OFF-LINE byla.', 16, 1)
					", srcDbName);
				commands.Add (s);

				s = Arguments (@"
						if (select SrcExpDtTime from {0}Settings) is not null
							raiserror ('Nurodyta OFF-LINE byla yra eksportuota.', 16, 1)
					", srcDbName);
				commands.Add (s);

				s = Arguments (@"
						if (select Version from {0}Settings) <> '{1}'
							raiserror ('Nurodytos OFF-LINE bylos leidimas netinkamas eksportavimui.', 16, 1)
					", srcDbName, DbVersion.Current);
				commands.Add (s);

				// Log entries with action 0 or 2 made locally after import stop the export; the
				// error text calls these structural changes.
				s = Arguments (@"
						if exists (select * from {0}Log where (Action = 0 or Action = 2) and DtTime > (select SrcImpDtTime from {0}Settings))
							raiserror ('Nurodyta OFF-LINE byla turi struktūrinių pakeitimų, padarytų po importavimo.', 16, 1)
					", srcDbName);
				commands.Add (s);

				s = Arguments (@"
						if exists (select * from sys.servers where name = '{0}')
							execute sp_dropserver '{0}', 'droplogins'

						execute sp_addlinkedserver '{0}'

						execute sp_addlinkedsrvlogin '{0}', 'false', '{1}', '{2}', '{3}'
					",
					srcServer + "\\" + SqlServerInstanceName, SqlServerUserName, srcUser.Replace ("'", "''"), srcPassword.Replace ("'", "''"));
				commands.Add (s);

				s = Arguments (@"
						if (select Version from {0}Settings) <> '{1}'
							raiserror ('Nurodytos OFF-LINE bylos originalo leidimas netinkamas eksportavimui.', 16, 1)
					", srcServerDbName, DbVersion.Current);
				commands.Add (s);

				// Stops the export if a row changed locally after import was logged with action 2
				// on the remote side since then.
				s = Arguments (@"
						declare @SrcImpDtTime datetime

						select @SrcImpDtTime = SrcImpDtTime
						from {0}Settings

						if exists 
							(
								select * 
								from (select * from {0}Log where DtTime > @SrcImpDtTime) T1
									join (select * from {1}Log where DtTime > @SrcImpDtTime and Action = 2) T2
										on T2.TableId = T1.TableId and T2.RowId = T1.RowId
							)
							raiserror ('Yra įrašų, kurie po importavimo buvo koreguoti OFF-LINE byloje, bet panaikinti OFF-LINE bylos originale.', 16, 1)
					", srcDbName, srcServerDbName);
				commands.Add (s);

				// Switches to the local database so the unprefixed `Log`, `Comments` and
				// `Settings` in the next batch are read locally.
				s = Arguments ("use {0}", srcDatabase);
				commands.Add (s);

				// Applies local changes logged more than 2 seconds after `SrcImpDtTime` to the
				// remote tables in time order, so the latest value of a cell is applied last. For
				// an import at 10:00:00, only entries after 10:00:02 count. A cell that the remote
				// side also edited (action 1) after that time is skipped. For bit, int and numeric
				// columns the logged value is put into the SQL text; datetime and nvarchar values
				// are passed as the `@CValue` parameter. Any other column type raises an error.
				// Afterwards, comments are copied, the local database is stamped as exported, and
				// the skipped conflicting changes are returned.
				s = Arguments (@"
						begin try
							declare @CTableId dtTableId, @CColumnId dtColumnId, @CRowId dtId, @CValue dtLgValue, @Csystem_type_id tinyint

							declare @SrcImpDtTime datetime, @Value dtLgValue, @SQL dtSQL

							select @SrcImpDtTime = dateadd(s, 2, SrcImpDtTime)
							from Settings

							declare C cursor local static for
							with RemoteLog (TableId, ColumnId, RowId) as
							(
								select distinct TableId, ColumnId, RowId
								from {0}Log
								where DtTime > @SrcImpDtTime
									 and Action = 1
							)
							select T1.TableId, T1.ColumnId, T1.RowId, T1.Value, T3.system_type_id
							from Log T1
								join sys.objects T2 on T2.name = T1.TableId
								join sys.columns T3 on T3.object_id = T2.object_id and T3.name = T1.ColumnId
							where T1.DtTime > @SrcImpDtTime
								and not exists (select * from RemoteLog where TableId = T1.TableId and ColumnId = T1.ColumnId and RowId = T1.RowId)
							order by T1.DtTime

							open C

							fetch C
							into @CTableId, @CColumnId, @CRowId, @CValue, @Csystem_type_id

							while @@fetch_status = 0
							begin
								-- bit
								if @Csystem_type_id = 104
									set @Value = @CValue
								-- int
								else if @Csystem_type_id = 56
									set @Value = @CValue
								-- numeric
								else if @Csystem_type_id = 108
									set @Value = @CValue
								-- datetime
								else if @Csystem_type_id = 61
									set @Value = 'convert(datetime, @CValue)'
								-- nvarchar
								else if @Csystem_type_id = 231
									set @Value = '@CValue'
								else
									raiserror ('Nenumatytas duomenų tipas.', 16, 1)

								set @SQL = 'update {0}' + @CTableId
									+ ' set ' + @CColumnId + ' = ' + @Value
									+ ' where Id = ' + convert(varchar (10), @CRowId)

								execute sp_executesql @SQL, N'@CValue nvarchar(4000)', @CValue

								fetch C
								into @CTableId, @CColumnId, @CRowId, @CValue, @Csystem_type_id
							end

							close C

							deallocate C

							-- komentarų eksportavimas

							insert into {0}Comments (DtTime, TableId, ColumnId, RowId, Comment, DocumentId, UserId)
							select DtTime, TableId, ColumnId, RowId, Comment, DocumentId, UserId
							from Comments
							where DtTime > @SrcImpDtTime

							-- vietinė DB pažymima kaip eksportuota

							update Settings
							set SrcExpDtTime = getdate()

							-- neeksportuotų duomenų sąrašas

							;with LocalLog (DtTime, TableId, ColumnId, RowId, Action, Value, DocumentId, UserId) as
							(
								select DtTime, TableId, ColumnId, RowId, Action, Value, DocumentId, UserId
								from Log
								where DtTime > @SrcImpDtTime
							),
							RemoteLog (TableId, ColumnId, RowId) as
							(
								select distinct TableId, ColumnId, RowId
								from {0}Log
								where DtTime > @SrcImpDtTime
									 and Action = 1
							)
							select T3.DocCode, T3.Description DocDescription, T1.DtTime, T1.Value
							from LocalLog T1
								join RemoteLog T2 on T2.TableId = T1.TableId and T2.ColumnId = T1.ColumnId and T2.RowId = T1.RowId
								left join vwAllDocuments T3 on T3.Id = T1.DocumentId
							order by T3.Sort, T1.DtTime
						end try
						begin catch
							execute spErrorHandler
						end catch
					", srcServerDbName);
				commands.Add (s);

				// The caller runs these batches; the `use` batch must stay before the final one.
				return commands;
			}
			finally
			{
				// Runs on `Server` when this method returns, before the caller executes the list.
				Server.Execute ("use master");
			}
		}
	}
}
