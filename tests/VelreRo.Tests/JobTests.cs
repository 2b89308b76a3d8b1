/*
 * Runs each job of VelreRo's main window through its private click handlers. The lambdas, given
 * with each dialog's name, type into that dialog's boxes and confirm it. Each test then checks the
 * resulting databases, logins, registry values and files in the backup folder. Every test takes
 * the server from Connected and creates its own audit files with Create, under names no other test
 * uses. Where a job would refuse a target that already exists, the test drops the leftover
 * database, login or file first. A main window must come from Shown before any rows are selected
 * or buttons pressed.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Optimum.Library;
using Form = System.Windows.Forms.Form;
using Button = System.Windows.Forms.Button;
using Torbeto.Tests;
using Xunit;
using static VelreRo.Tests.AuditFileTests;

namespace VelreRo.Tests
{
    /// <summary>Each job of VelreRo's main window, pressed as its user presses it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Shows the main window and pumps the message queue once, so the handlers that run on
        /// first showing have finished filling the grids before a test selects rows. Callers
        /// dispose the window through using.
        /// </summary>
        static Form Shown()
        {
            var main = MainWindow();
            main.Show();
            Application.DoEvents();
            return main;
        }

        /// <summary>
        /// Reads a private grid field of any window by reflection. A misspelled field name makes
        /// GetField return null, and GetValue then throws a NullReferenceException.
        /// </summary>
        static Grid Grid(object window, string field) => (Grid)window.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);

        /// <summary>
        /// Walks the control tree depth first, yielding each child before its own descendants. It
        /// finds the conflict log dialog's grid without knowing that grid's field name.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Controls(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        /// <summary>
        /// Makes the row whose column text equals value the grid's current row. DoEvents first lets
        /// any pending rebinding finish. The row's index in the DataTable is used as the grid row
        /// index, which matches only while the grid shows the table unsorted and unfiltered. The
        /// first visible cell is chosen because DataGridView throws when CurrentCell is set to a
        /// hidden cell. First throws if no row matches.
        /// </summary>
        static void Select(Grid grid, string column, string value)
        {
            Application.DoEvents();
            var table = (DataTable)grid.DataSource;
            int index = table.Rows.IndexOf(table.Rows.Cast<DataRow>().First(r => r[column].ToString() == value));
            grid.CurrentCell = grid.Rows[index].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        /// <summary>
        /// Joins the backup folder and a file name with a forward slash, e.g. BackupFolder +
        /// "/X.bck".
        /// </summary>
        static string BackupFile(Server server, string name) => server.BackupFolder + "/" + name;

        /// <summary>
        /// Removes a leftover file from an earlier run, so a later File.Exists check can only see
        /// what this run wrote. Does nothing if the file is absent.
        /// </summary>
        static void Delete(string path) { if (File.Exists(path)) File.Delete(path); }

        [Fact]
        public void CopyMakesANewFileWithTheData()
        {
            var server = Connected();
            Create(server, "AuditCopySrc");
            // Two statements in one Execute, separated by CRLF: a settings change and a new user.
            // The copy must carry both over, as the checks at the end show.
            server.Execute("update AuditCopySrc..Settings set AdtCmpName = 'UAB Šaltinis'\r\nexecute AuditCopySrc..spUserIns 'kopija', 'Kopija', 'Kopijaitė', 2");
            server.Execute("if exists (select * from sys.databases where name = 'AuditCopy') drop database AuditCopy");
            Delete(BackupFile(server, "X.bck"));
            using (var main = Shown())
            {
                Select(Grid(main, "databases"), "DbName", "AuditCopySrc");
                // The first attempt names the destination X, and the job refuses it with a single
                // message naming X. The second attempt, to AuditCopy, must then succeed.
                var refused = new Ui().On("CopyDb", f => { Ui.Type(f, "destinationDbName", "X"); Ui.Ok(f); }).Run(() => Ui.Press(main, "copyDb_Click"));
                Assert.Equal("Nurodytas bylos pavadinimas yra \"X\".", refused.Messages.Single());
                var ui = new Ui().On("CopyDb", f => { Ui.Type(f, "destinationDbName", "AuditCopy"); Ui.Ok(f); }).Run(() => Ui.Press(main, "copyDb_Click"));
                Assert.Equal("Byla \"AuditCopySrc\" sėkmingai nukopijuota į bylą \"AuditCopy\".", ui.Messages.Single());
            }
            Assert.Equal("UAB Šaltinis", server.GetDataCell("select AdtCmpName from AuditCopy..Settings"));
            Assert.Equal("Kopija Kopijaitė", server.GetDataCell("select FllName from AuditCopy..Users where Id = 'kopija'"));
            // X.bck was deleted before the window opened, so finding it here could only mean the
            // refused copy to X had written a backup.
            Assert.False(File.Exists(BackupFile(server, "X.bck")));
        }

        [Fact]
        public void UpgradeBringsOneFileOrAllTo14()
        {
            var server = Connected();
            Create(server, "AuditOld");
            Create(server, "AuditOlder");
            Create(server, "AuditClosed");
            // All three files are set back to version 12.4. AuditClosed also gets Status = 2, and
            // upgrading it alone is refused with a single message.
            server.Execute("update AuditOld..Settings set Version = '12.4'\r\nupdate AuditOlder..Settings set Version = '12.4'\r\nupdate AuditClosed..Settings set Version = '12.4', Status = 2");
            foreach (var f in new[] { "AuditOld.bck", "AuditOlder.bck", "X.bck" }) Delete(BackupFile(server, f));
            using (var main = Shown())
            {
                Select(Grid(main, "databases"), "DbName", "AuditClosed");
                var closed = new Ui().Run(() => Ui.Press(main, "upgradeOne_Click"));
                Assert.Equal("Byla \"AuditClosed\" yra uždaryta.", closed.Messages.Single());

                Select(Grid(main, "databases"), "DbName", "AuditOld");
                var one = new Ui().Run(() => Ui.Press(main, "upgradeOne_Click"));
                // Only the last message is compared, leaving any earlier messages of the upgrade
                // unchecked. The version read straight from the database confirms the change.
                Assert.Equal("Byla \"AuditOld\" sėkmingai atnaujinta į leidimą 14.0.", one.Messages.Last());
                Assert.Equal("14.0", server.GetDataCell("select Version from AuditOld..Settings"));

                // By now AuditOld is at 14.0 and AuditClosed is closed, so the expected count of 1
                // matches AuditOlder. Its version is checked after the window closes.
                var all = new Ui().Run(() => Ui.Press(main, "upgradeAll_Click"));
                Assert.Equal("Visos bylos atnaujintos sėkmingai.\r\n\r\nAtnaujintų bylų skaičius: 1.", all.Messages.Last());
            }
            Assert.Equal("14.0", server.GetDataCell("select Version from AuditOlder..Settings"));
            // The upgrade must also leave a zip named by today's date in yyyy.MM.dd form followed
            // by -14.0.zip.
            Assert.True(File.Exists(BackupFile(server, DateTime.Now.ToString("yyyy.MM.dd") + "-14.0.zip")));
            server.Execute("drop database AuditClosed");
        }

        [Fact]
        public void ExportAndImportGoThroughABackupFile()
        {
            var server = Connected();
            Create(server, "AuditExport");
            server.Execute("execute AuditExport..spUserIns 'importas', 'Ignas', 'Importas', 3");
            server.Execute("if exists (select * from sys.databases where name = 'AuditImported') drop database AuditImported");
            // The login importas is dropped first, so the sign-in below only works if the import
            // created it from the exported user. That sign-in uses the user id as password.
            server.Execute("if exists (select * from sys.server_principals where name = 'importas') drop login importas");
            string file = BackupFile(server, "AuditExport.bck");
            Delete(file);
            using (var main = Shown())
            {
                // The dialog offers the backup folder's file of the same name; OK validates it as leaving the box does.
                Select(Grid(main, "databases"), "DbName", "AuditExport");
                var export = new Ui().On("ExportDb", f => { f.ValidateChildren(); Ui.Ok(f); }).Run(() => Ui.Press(main, "exportDb_Click"));
                Assert.Equal("Byla \"AuditExport\" eksportuota sėkmingai.", export.Messages.Single());
                // A non-empty file shows that the export actually wrote the backup, not just
                // reported success.
                Assert.True(new FileInfo(file).Length > 0);
                // Exporting again offers the same file name. Because the file now exists, the
                // export is refused with a single message.
                var exists = new Ui().On("ExportDb", f => { f.ValidateChildren(); Ui.Ok(f); }).Run(() => Ui.Press(main, "exportDb_Click"));
                Assert.Equal("Nurodyta byla diske jau yra.", exists.Messages.Single());

                // A path ending in .txt is refused because of its extension. Only the first
                // message is compared.
                var wrongFile = new Ui().On("ImportDb", f => { Ui.Type(f, "fileName", file.Replace(".bck", ".txt")); Ui.Ok(f); }).Run(() => Ui.Press(main, "importDb_Click"));
                Assert.Equal("Failo plėtinys turi būti „.bck“.", wrongFile.Messages.First());
                // Imports the AuditExport backup under a new database name, AuditImported.
                var import = new Ui().On("ImportDb", f => { Ui.Type(f, "fileName", file); Ui.Type(f, "dbName", "AuditImported"); Ui.Ok(f); }).Run(() => Ui.Press(main, "importDb_Click"));
                Assert.Equal("Byla \"AuditImported\" importuota sėkmingai.", import.Messages.Single());
            }
            // A separate connection as importas proves that its login works after the import.
            // suser_sname() must also find that login's own row in the Users table.
            var user = new Server();
            user.Connect(@".\" + StandIn.Instance, "AuditImported", "importas", "importas");
            Assert.Equal("Ignas Importas", user.GetDataCell("select FllName from Users where Id = suser_sname()"));
            user.Disconnect();
            Delete(BackupFile(server, "AuditExport.bck"));
        }

        [Fact]
        public void UsersAreAddedEditedAndDeleted()
        {
            var server = Connected();
            Create(server, "AuditUsers");
            using (var main = Shown())
            {
                Select(Grid(main, "databases"), "DbName", "AuditUsers");
                // The scenario, in the order the dialogs open: a new user is confirmed with only a
                // first name and refused. Then ona (role 2) and tomas (role 4) are added, ona's
                // last name is changed, tomas is deleted, and the list is closed.
                var ui = new Ui()
                    .On("Users", f => Ui.Press(f, "insertUser_Click"))
                    .On("UsersEdit", f => { Ui.Type(f, "frsName", "Ona"); Ui.Ok(f); })
                    .On("Users", f => Ui.Press(f, "insertUser_Click"))
                    .On("UsersEdit", f => { Ui.Type(f, "id", "ona"); Ui.Type(f, "frsName", "Ona"); Ui.Type(f, "lstName", "Onaitė"); Ui.Type(f, "role", 2); Ui.Ok(f); })
                    .On("Users", f => Ui.Press(f, "insertUser_Click"))
                    .On("UsersEdit", f => { Ui.Type(f, "id", "tomas"); Ui.Type(f, "frsName", "Tomas"); Ui.Type(f, "lstName", "Tomaitis"); Ui.Type(f, "role", 4); Ui.Ok(f); })
                    .On("Users", f => { Select(Grid(f, "users"), "Id", "ona"); Ui.Press(f, "editUser_Click"); })
                    .On("UsersEdit", f => { Ui.Type(f, "lstName", "Onaitienė"); Ui.Ok(f); })
                    .On("Users", f => { Select(Grid(f, "users"), "Id", "tomas"); Ui.Press(f, "deleteUser_Click"); })
                    .On("Users", f => f.Close())
                    .Run(() => Ui.Press(main, "editUsers_Click"));
                // Exactly two messages are expected in the whole scenario: the refusal of the user
                // without an id, and the question asked when tomas is deleted. The successful
                // saves add none.
                Assert.Equal(new[] { "Neužpildytas laukas „Prisijungimo vardas“.", "Ar tikrai norite panaikinti įrašą?" }, ui.Messages);
            }
            Assert.Equal("Ona Onaitienė", server.GetDataCell("select FllName from AuditUsers..Users where Id = 'ona'"));
            Assert.Equal(0, server.GetDataCell("select count(*) from AuditUsers..Users where Id = 'tomas'"));
            var user = new Server();
            // Signing in as ona with password ona shows that adding the user also created a login.
            // The Role read back is 2, as typed in the dialog.
            user.Connect(@".\" + StandIn.Instance, "AuditUsers", "ona", "ona");
            Assert.Equal(2, user.GetDataCell("select Role from Users where Id = suser_sname()"));
            user.Disconnect();
        }

        [Fact]
        public void DeleteRemovesTheFile()
        {
            var server = Connected();
            Create(server, "AuditDelete");
            using (var main = Shown())
            {
                Select(Grid(main, "databases"), "DbName", "AuditDelete");
                var ui = new Ui().Run(() => Ui.Press(main, "deleteDb_Click"));
                // Two messages are expected in order: the question naming the file, then the
                // success report.
                Assert.Equal(new[] { "Ar tikrai norite panaikinti bylą \"AuditDelete\"?", "Byla \"AuditDelete\" panaikinta sėkmingai." }, ui.Messages);
            }
            // ListRow builds a new main window, so a null row means the file is missing from a
            // freshly read list.
            Assert.Null(ListRow("AuditDelete"));
        }

        [Fact]
        public void OffLineFileIsImportedAndExportedWithItsConflictLog()
        {
            var server = Connected();
            Create(server, "AuditOffLine");
            Delete(BackupFile(server, "X.bck"));
            DataTable conflicts = null;
            using (var main = Shown())
            {
                var import = new Ui()
                    .On("ImportOffLineDb", f => { Ui.Type(f, "serverName", "localhost"); Ui.Type(f, "dbName", "AuditOffLine"); Ui.Type(f, "userName", "sa"); Ui.Type(f, "userPassword", "wrong"); Ui.Ok(f); })
                    .Run(() => Ui.Press(main, "importOffLineDb_Click"));
                // A wrong sa password is refused with a single message, and only its first word is
                // checked.
                Assert.StartsWith("Neteisingas", import.Messages.Single());

                import = new Ui()
                    .On("ImportOffLineDb", f => { Ui.Type(f, "serverName", "localhost"); Ui.Type(f, "dbName", "AuditOffLine"); Ui.Type(f, "userName", "sa"); Ui.Type(f, "userPassword", StandIn.SaPassword); Ui.Ok(f); })
                    .Run(() => Ui.Press(main, "importOffLineDb_Click"));
                Assert.Equal("OFF-LINE byla \"AuditOffLine\" importuota sėkmingai.", import.Messages.Single());
                // After the import, the settings hold the source server name exactly as typed.
                Assert.Equal("localhost", server.GetDataCell("select SrcServer from AuditOffLine..Settings"));

                // Sleeps 2.1 seconds so the field change below happens measurably later than the
                // import, before the export runs.
                System.Threading.Thread.Sleep(2100);
                // Changes a document comment directly on the server. The trailing use master puts
                // this shared connection back in master for the statements that follow.
                server.Execute("use AuditOffLine\r\nexecute spFieldControlTextUpd 'Documents', 'Comment', 1, N'Pakeista OFF-LINE', '1.1', 1\r\nuse master");
                Select(Grid(main, "databases"), "DbName", "AuditOffLine");
                // When the conflict log dialog opens, its first grid's table is kept and the
                // dialog is closed. Conflicts stays null if that dialog never appears.
                var export = new Ui()
                    .On("ExportOffLineDb", f => { Ui.Type(f, "userPassword", StandIn.SaPassword); Ui.Ok(f); })
                    .On("ExportDbLog", f => { conflicts = (DataTable)Controls(f).OfType<Grid>().First().DataSource; f.Close(); })
                    .Run(() => Ui.Press(main, "exportOffLineDb_Click"));
                // If the log never appeared, the failure shows whatever messages the export
                // produced instead.
                Assert.True(conflicts != null, string.Join("\n", export.Messages));
            }
            // The logged conflict must carry the changed text. The export must have set
            // SrcExpDtTime, and the document must still hold the change.
            Assert.Equal("Pakeista OFF-LINE", conflicts.Rows[0]["Value"]);
            Assert.NotNull(server.GetDataCell("select SrcExpDtTime from AuditOffLine..Settings"));
            Assert.Equal("Pakeista OFF-LINE", server.GetDataCell("select Comment from AuditOffLine..Documents where Id = 1"));
        }

        [Fact]
        public void BackupZipsEveryFileFromTheButtonAndFromTheCommandLine()
        {
            var server = Connected();
            Create(server, "AuditBackup");
            // The daily zip is named by the day of the month in two digits, e.g. 07.zip on the
            // seventh. It is deleted first so the check sees only this run's archive.
            string zip = BackupFile(server, DateTime.Now.Day.ToString("D2") + ".zip");
            Delete(zip);
            using (var main = Shown())
            {
                var ui = new Ui().Run(() => Ui.Press(main, "backup_Click"));
                Assert.Equal("Atsarginis bylų kopijavimas atliktas sėkmingai.", ui.Messages.Last());
            }
            // The archive must hold a .bck entry for this test's database.
            using (var archive = Ionic.Zip.ZipFile.Read(zip)) Assert.Contains("AuditBackup.bck", archive.EntryFileNames);
            Delete(zip);

            // LastBackupErrors is set to - beforehand. The final assertion expects it still to be
            // - after the command-line backup.
            ExtensionMethods.SetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors", "-");
            // Main is private static and is reached by reflection. The -b switch with -p and the
            // sa password runs the backup without the window, and the zip checked next must exist
            // again.
            Assembly.Load("VelreRo").GetType("VelreRo.Startup").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { "-b", "-p" + StandIn.SaPassword } });
            Assert.True(File.Exists(zip));
            Assert.Equal("-", ExtensionMethods.GetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors"));
        }

        [Fact]
        public void TheBackupFolderAndTheSiteOpenInTheirPrograms()
        {
            var server = Connected();
            // The lines checked below appear in the temp file named by WINDOWS_STUB_LOG. The stubs
            // folder, five levels above the test binaries, is put first on PATH, so Explorer.exe,
            // iexplore.exe and cacls.exe are found there.
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("WINDOWS_STUB_LOG", log);
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Windows")) + ":" + Environment.GetEnvironmentVariable("PATH"));
            using (var main = Shown()) Ui.Press(main, "openBackupFolder_Click");
            Assembly.Load("VelreRo").GetType("VelreRo.Startup").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-o", "14.0" } });
            // Polls up to 50 times, 100 ms apart, which is about five seconds, until both launches
            // have written their lines.
            for (int i = 0; i < 50 && File.ReadAllLines(log).Length < 2; i++) System.Threading.Thread.Sleep(100);
            // Setup (-s) waits for cacls, which lets ASP.NET write the site's style file.
            Assembly.Load("VelreRo").GetType("VelreRo.Startup").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-s" } });
            // The first two programs start on their own, so their lines may come in either order.
            Assert.Equal(new[] { "Explorer.exe " + server.BackupFolder, "iexplore.exe http://localhost/TORBETO14.0" }, File.ReadAllLines(log).Take(2).OrderBy(line => line));
            // (Mono passes the Windows path with its backslashes taken as escapes.)
            Assert.Matches(@"^cacls\.exe C:.*TORBETO14_0.*style\.css /E /P aspnet:C$", File.ReadAllLines(log).Last());
        }

        [Fact]
        public void ChangePasswordThenReconnectsWithTheNewOne()
        {
            var server = Connected();
            // The new password is the old one with -2 appended. The finally block restores the old
            // password and reconnects even if an assertion fails, so later tests can still sign in
            // as sa with StandIn.SaPassword.
            string old = StandIn.SaPassword, changed = old + "-2";
            try
            {
                using (var main = Shown())
                {
                    var differ = new Ui()
                        .On("ChangePassword", f => { Ui.Type(f, "oldPassword", old); Ui.Type(f, "newPassword", changed); Ui.Type(f, "confirmPassword", "kitas"); Ui.Ok(f); })
                        .Run(() => Ui.Press(main, "changePassword_Click"));
                    Assert.Equal("Nurodytas naujo slaptažodžio pakartojimas nesutampa su nurodytu nauju slaptažodžiu.", differ.Messages.Single());
                    var ui = new Ui()
                        .On("ChangePassword", f => { Ui.Type(f, "oldPassword", old); Ui.Type(f, "newPassword", changed); Ui.Type(f, "confirmPassword", changed); Ui.Ok(f); })
                        .Run(() => Ui.Press(main, "changePassword_Click"));
                    Assert.Equal("Slaptažodis pakeistas sėkmingai.", ui.Messages.Single());
                }
                // The job itself leaves the shared server connected with the new password, as
                // Connected and UserPassword show.
                Assert.True(server.Connected);
                Assert.Equal(changed, server.UserPassword);
            }
            finally
            {
                // sp_password takes the old password first, then the new one. Here changed is the
                // current password and old is the one restored.
                server.Execute($"sp_password '{changed}', '{old}', sa");
                server.Connect(server.ServerName, "master", "sa", old);
            }
        }
    }
}
