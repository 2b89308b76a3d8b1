/*
 * Builds an audit file on a connected server, changes its settings afterwards, and checks that the
 * main window's database grid shows the changed values in that file's row. The three delegating
 * helpers and ListRow are internal static because JobTests imports them with using static, so both
 * test classes work with the same server and main window.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Optimum.Library;
using Torbeto.Tests;
using Xunit;

namespace VelreRo.Tests
{
    /// <summary>VelreRo's jobs on audit files, run through its main window's own methods.</summary>
    public class AuditFileTests
    {
        internal static Server Connected() => AuditFile.Connected();
        internal static System.Windows.Forms.Form MainWindow() => AuditFile.MainWindow();
        internal static void Create(Server server, string db) => AuditFile.Create(server, db);

        /// <summary>
        /// Builds a fresh main window, reads its private databases grid by reflection and returns
        /// the row whose DbName matches, or null when none does. The window is disposed once the
        /// row is found. SingleOrDefault throws if two rows carry the same name.
        /// </summary>
        internal static DataRow ListRow(string db)
        {
            using (var main = MainWindow())
            {
                var grid = (Grid)main.GetType().GetField("databases", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                return ((DataTable)grid.DataSource).AsEnumerable().SingleOrDefault(r => (string)r["DbName"] == db);
            }
        }

        [Fact]
        public void CreateBuildsAnAuditFileThatTheListShows()
        {
            var server = Connected();
            Create(server, "AuditNew");
            // The settings are written after Create, so the asserted row must come from what the
            // database holds when ListRow builds its window, not from creation defaults.
            server.Execute("update AuditNew..Settings set AdtCmpName = 'UAB Auditas', Year = 2025, Status = 1");

            var row = ListRow("AuditNew");
            Assert.Equal("UAB Auditas", row["AdtCmpName"]);
            Assert.Equal(2025, row["Year"]);
            Assert.Equal("Paruošta naudojimui", row["StsName"]);
            Assert.Equal("14.0", row["Version"]);
            Assert.False((bool)row["LicenceBit"]);
            Assert.Equal(12, server.GetDataCell("select count(*) from AuditNew..Months"));
            Assert.Equal(6, server.GetDataCell("select count(*) from AuditNew..vwRoles"));
        }
    }
}
