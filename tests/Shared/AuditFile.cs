/*
 * Builds audit-file databases for tests by driving the VelreRo assembly through reflection, so
 * each database is created by the application's own code. Connected sets Main's static
 * instance-name field to StandIn.Instance and reads Main's static Server. It connects as sa only
 * if that server is not yet connected, so repeated calls share one server object. Create first
 * drops any database of the same name and then calls the private CreateDb on a new main window.
 */
using System;
using System.Reflection;
using Optimum.Library;

namespace Torbeto.Tests
{
    /// <summary>Audit files for the tests, built by VelreRo's own CreateDb (its button is disabled).</summary>
    public static class AuditFile
    {
        static readonly Assembly VelreRo = Assembly.Load("VelreRo");

        /// <summary>VelreRo's connection, signed in as sa to master.</summary>
        public static Server Connected()
        {
            var main = VelreRo.GetType("VelreRo.Main");
            main.GetField("SqlServerInstanceName").SetValue(null, StandIn.Instance);
            var server = (Server)main.GetProperty("Server", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            // The ".\" prefix addresses a named instance on the local machine.
            if (!server.Connected) server.Connect(@".\" + StandIn.Instance, "master", "sa", StandIn.SaPassword);
            // Because the server object is shared, this resets the database context left by any
            // previous caller.
            server.Execute("use master");
            return server;
        }

        /// <summary>
        /// Passing true lets Activator use a non-public constructor of Main.
        /// </summary>
        public static System.Windows.Forms.Form MainWindow() => (System.Windows.Forms.Form)Activator.CreateInstance(VelreRo.GetType("VelreRo.Main"), true);

        public static void Create(Server server, string db)
        {
            // Single-user mode with rollback immediate ends other sessions on the database so the
            // drop is not blocked by open connections.
            server.Execute($"if exists (select * from sys.databases where name = '{db}') begin alter database {db} set single_user with rollback immediate drop database {db} end");
            using (var main = MainWindow())
            {
                // Reflection wraps CreateDb's exceptions, so the inner one is rethrown for tests
                // to see the real error.
                try { main.GetType().GetMethod("CreateDb", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { db }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }

        public static void Create(string db) => Create(Connected(), db);
    }
}
