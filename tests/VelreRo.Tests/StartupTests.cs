/*
 * Calls VelreRo's non-public entry points by reflection. Startup.Main is called with command-line
 * switches, and its refusals are read back from the LastBackupErrors registry value. The Connect
 * dialog's OK handler is also called, and its exceptions are unwrapped. MainServer points the
 * static Server of VelreRo.Main at the local instance before the Connect checks. ServerTests runs
 * a multi-statement batch through a separate Server of its own.
 */
using System;
using System.Reflection;
using Optimum.Library;

using Xunit;

namespace VelreRo.Tests
{
    /// <summary>
    /// VelreRo's own classes, reached the way the program reaches them: Startup.Main with the
    /// command line, the Connect dialog's OK. Needs a display (Xvfb).
    /// </summary>
    public class StartupTests
    {
        static readonly Assembly VelreRo = Assembly.Load("VelreRo");

        /// <summary>
        /// Resets LastBackupErrors to -, calls Main with the given switches, and returns whatever
        /// Main left in that value. For example, it returns the refusal of -s combined with other
        /// switches.
        /// </summary>
        static string RunBackupMode(params string[] args)
        {
            ExtensionMethods.SetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors", "-");
            VelreRo.GetType("VelreRo.Startup").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            return ExtensionMethods.GetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors");
        }

        [Fact]
        public void SwitchesThatMustStandAloneAreRefused()
        {
            // The switches -s and -o must each stand alone. Combined with -b and -p, each is
            // refused with a message naming it.
            Assert.Equal("Be parametro -s yra nurodytų ir kitų parametrų.", RunBackupMode("-s", "-b", "-psecret"));
            Assert.Equal("Be parametro -o yra nurodytų ir kitų parametrų.", RunBackupMode("-o", "-b", "-psecret"));
        }

        [Fact]
        public void BackupNeedsThePassword()
        {
            // The switch -b without -p is refused before any backup starts.
            Assert.Equal("Nurodytas parametras -b, tačiau nenurodytas parameteras -p.", RunBackupMode("-b"));
        }

        /// <summary>
        /// Creates the Connect dialog through its non-public constructor, types the password into
        /// its private userPassword box and calls ProcessOkButtonClick. Returns null if OK
        /// succeeds. Otherwise it returns the handler's own exception, unwrapped from the
        /// TargetInvocationException that reflection wraps it in.
        /// </summary>
        static Exception PressConnect(string password)
        {
            var connect = (DialogForm)Activator.CreateInstance(VelreRo.GetType("VelreRo.Connect"), true);
            var box = (TextBox)connect.GetType().GetField("userPassword", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
            box.Text = password;
            try
            {
                connect.GetType().GetMethod("ProcessOkButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connect, null);
                return null;
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException;
            }
        }

        /// <summary>
        /// Sets the static SqlServerInstanceName first, then reads the static Server property. The
        /// Connect dialog's OK then connects this Server, as the next test checks.
        /// </summary>
        internal static Server MainServer()
        {
            var main = VelreRo.GetType("VelreRo.Main");
            main.GetField("SqlServerInstanceName").SetValue(null, Torbeto.Tests.StandIn.Instance);
            return (Server)main.GetProperty("Server", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void ConnectSignsInAsSaAndTheMainWindowListsTheAuditFiles()
        {
            var server = MainServer();
            // Holds the lock on the shared Server for the whole check, so any other code locking
            // the same object waits until it ends.
            lock (server)
            {
                Assert.Equal("Nenurodytas slaptažodis.", PressConnect("").Message);
                Assert.StartsWith("Neteisingas vartotojo vardas arba slaptažodis.", PressConnect("wrong password").Message);
                // Neither failed attempt, the empty password or the wrong one, may leave the
                // shared Server connected.
                Assert.False(server.Connected);

                Assert.Null(PressConnect(Torbeto.Tests.StandIn.SaPassword));
                Assert.True(server.Connected);
                // The expected count covers every database except the four system ones. It is
                // compared with the number of entries in a new main window's private dbList.
                var files = server.GetDataTable("select name from sys.databases where name not in ('master', 'model', 'msdb', 'tempdb')");
                using (var main = (System.Windows.Forms.Form)Activator.CreateInstance(VelreRo.GetType("VelreRo.Main"), true))
                {
                    var list = (System.Collections.IList)main.GetType().GetField("dbList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                    Assert.Equal(files.Rows.Count, list.Count);
                }
            }
        }
    }

    /// <summary>Optimum.Library.Server, VelreRo's connection, against the SQL Server stand-in.</summary>
    public class ServerTests
    {
        [Fact]
        public void BatchWithVariablesCursorTryCatchAndTwoResults()
        {
            var server = new Server();
            server.Connect(@".\" + Torbeto.Tests.StandIn.Instance, "master", "sa", Torbeto.Tests.StandIn.SaPassword);
            // One batch holds a local static cursor, dynamic SQL inside try/catch, and two
            // selects. GetDataSet returns one table per select, in order.
            var data = server.GetDataSet(@"
                declare @name sysname, @names nvarchar(max) = '', @failed int = 0
                declare C cursor local static for select name from sys.databases where name = 'master'
                open C
                fetch next from C into @name
                while @@fetch_status = 0
                begin
                    set @names = @names + @name + ';'
                    fetch next from C into @name
                end
                close C
                deallocate C
                begin try
                    execute ('select * from NoSuchTable')
                end try
                begin catch
                    set @failed = error_number()
                end catch
                select @names Names, @failed Failed
                select db_name() DatabaseName, suser_sname() UserName");

            Assert.Equal("master;", data.Tables[0].Rows[0]["Names"]);
            // The select of a missing table fails inside the dynamic SQL, and the catch block
            // stores its error number: 208, invalid object name.
            Assert.Equal(208, data.Tables[0].Rows[0]["Failed"]);
            Assert.Equal("sa", data.Tables[1].Rows[0]["UserName"]);
            // BackupFolder must end with Backup. The other tests build their backup file paths
            // from this folder.
            Assert.EndsWith("Backup", server.BackupFolder);
            server.Disconnect();
        }
    }
}
