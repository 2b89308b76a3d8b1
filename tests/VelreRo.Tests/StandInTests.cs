/*
 * Checks, through Optimum.Library.Server on the local instance named by StandIn.Instance, the SQL
 * Server features the project needs beyond plain queries. These are go-separated scripts, user
 * types, computed columns, views, recursive table functions, procedures that raise errors, backup
 * and restore under a new name, logins with their own passwords, and linked servers. Each test
 * connects as sa and drops any databases it made at the end.
 */
using System;
using System.IO;
using System.Text;
using Optimum.Library;
using Torbeto.Tests;
using Xunit;

namespace VelreRo.Tests
{
    /// <summary>What the project asks of SQL Server beyond queries, through Optimum.Library.Server.</summary>
    public class StandInTests
    {
        /// <summary>
        /// With no arguments, this signs in as sa to master. A null password means
        /// StandIn.SaPassword.
        /// </summary>
        static Server Connect(string user = "sa", string password = null, string database = "master")
        {
            var server = new Server();
            server.Connect(@".\" + StandIn.Instance, database, user, password ?? StandIn.SaPassword);
            return server;
        }

        /// <summary>
        /// Drops the database if it exists and creates it empty, in one batch. The name is placed
        /// straight into the SQL.
        /// </summary>
        static void Fresh(Server server, string db) =>
            server.Execute($"if exists (select * from sys.databases where name = '{db}') drop database {db}\r\ncreate database {db}");

        /// <summary>
        /// Joins the batches with go lines, as a script file has them, and passes them as a UTF-8
        /// stream through Server.GetSqlBatch. The go splitting is therefore exercised before
        /// Execute runs the result. For example, "use X" and "create ..." become "use
        /// X\r\ngo\r\ncreate ...\r\n".
        /// </summary>
        static void RunScript(Server server, params string[] batches) =>
            server.Execute(Server.GetSqlBatch(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\r\ngo\r\n", batches) + "\r\n")))));

        [Fact]
        public void ScriptObjectsWorkWhenCalled()
        {
            var server = Connect();
            Fresh(server, "StandInObjects");
            RunScript(server,
                "use StandInObjects",
                "create type dtSum from numeric(12, 2) null",
                "create table Lines (Id int identity(1,1) primary key, ParentId int null references Lines (Id), Name nvarchar(50) not null, Amount dtSum, FllName as Name + ' (' + convert(varchar(10), Id) + ')')",
                "create view vwLines as select Id, ParentId, Name, FllName from Lines",
                "create function SubLines(@Id int) returns table as return (with R (Id) as (select Id from Lines where Id = @Id union all select T.Id from Lines T join R on T.ParentId = R.Id) select Id from R)",
                "create procedure spLineIns @ParentId int, @Name nvarchar(50), @Amount dtSum = 0 as begin if @Name = '' raiserror ('Nenurodytas pavadinimas.', 16, 1) else insert into Lines (ParentId, Name, Amount) values (@ParentId, @Name, @Amount) end");

            // Three call forms are tested. The first is a bare procedure name, which works because
            // the script left the connection in StandInObjects. The second uses execute with a
            // three-part name and a named argument. The third is a three-part name without
            // execute, where Amount falls back to its default of 0.
            server.Execute("spLineIns null, 'Turtas', 100");
            server.Execute("execute StandInObjects..spLineIns 1, 'Pinigai', @Amount = 25.5");
            server.Execute("StandInObjects..spLineIns @ParentId = 2, @Name = 'Kasa'");
            // An empty name makes the procedure raise a severity-16 error. It must surface as
            // exactly Exception, with the message starting with that error's text.
            var error = Assert.Throws<Exception>(() => server.Execute("execute StandInObjects..spLineIns 1, ''"));

            Assert.StartsWith("Nenurodytas pavadinimas.", error.Message);
            // The computed column joins Name and Id, so row 2, Pinigai, reads "Pinigai (2)".
            Assert.Equal("Pinigai (2)", server.GetDataCell("select FllName from StandInObjects..vwLines where Id = 2"));
            // SubLines follows ParentId links downward: 1, then 2 (parent 1), then 3 (parent 2),
            // which gives three rows.
            Assert.Equal(3, server.GetDataCell("select count(*) from StandInObjects..SubLines(1)"));
            // S.Id = T.Id keeps each line once, matched with itself. The sum is therefore 100 +
            // 25.5 + 0 = 125.5, where Kasa has the default 0.
            Assert.Equal(125.5m, server.GetDataCell("select sum(T.Amount) from StandInObjects..Lines T cross apply StandInObjects..SubLines(T.Id) S where S.Id = T.Id"));
            server.Execute("use master\r\ndrop database StandInObjects");
        }

        [Fact]
        public void BackupRestoresUnderANewName()
        {
            var server = Connect();
            Fresh(server, "StandInSource");
            server.Execute("if exists (select * from sys.databases where name = 'StandInCopy') drop database StandInCopy");
            RunScript(server, "use StandInSource", "create table Notes (Id int identity(1,1) primary key, Text nvarchar(100))",
                "create procedure spNoteIns @Text nvarchar(100) as insert into Notes (Text) values (@Text)", "spNoteIns 'pirmas'", "use master");
            string file = server.BackupFolder + @"\StandInSource.bck";

            server.Execute($"backup database StandInSource to disk = '{file}'");
            // The move clauses place the logical files Data and Log under new file names in the
            // data folder, so the copy does not reuse the source's files.
            server.Execute($"restore database StandInCopy from disk = '{file}' with move 'Data' to '{server.DataFolder}\\StandInCopy.mdf', move 'Log' to '{server.DataFolder}\\StandInCopy.ldf', replace");
            server.Execute("StandInCopy..spNoteIns 'antras'");

            // The copy keeps the source's identity state, so its next insert gets Id 2, while the
            // source still holds only its one row.
            Assert.Equal(2, server.GetDataCell("select max(Id) from StandInCopy..Notes"));
            Assert.Equal(1, server.GetDataCell("select count(*) from StandInSource..Notes"));
            // Restoring over the existing StandInCopy without move or replace must fail, and the
            // message is checked for that case.
            var exists = Assert.Throws<Exception>(() => server.Execute($"restore database StandInCopy from disk = '{file}'"));
            Assert.Contains("other than the existing", exists.Message);
            server.Execute("drop database StandInCopy\r\ndrop database StandInSource");
        }

        [Fact]
        public void ALoginConnectsWithItsOwnPassword()
        {
            var server = Connect();
            server.Execute("if exists (select * from sys.server_principals where name = 'auditorius') drop login auditorius");
            server.Execute("create login [auditorius] with password = N'Slapt1', default_database = [master], check_expiration = off, check_policy = off");

            var user = Connect("auditorius", "Slapt1");
            Assert.Equal("auditorius", user.GetDataCell("select suser_sname()"));
            // A wrong password for the new login must raise an Exception, and only the start of
            // its message is checked.
            Assert.StartsWith("Neteisingas vartotojo vardas arba slaptažodis.", Assert.Throws<Exception>(() => Connect("auditorius", "Slapt2")).Message);
            // The login changes its own password with sp_password, old before new, and then
            // connects with Slapt3.
            user.Execute("sp_password 'Slapt1', 'Slapt3'");
            Assert.True(Connect("auditorius", "Slapt3").Connected);
        }

        [Fact]
        public void ALinkedServerReachesThisServer()
        {
            var server = Connect();
            Fresh(server, "StandInLinked");
            server.Execute("use StandInLinked\r\ncreate table Settings (Version varchar(10))\r\ninsert into Settings values ('14.0')\r\nuse master");
            // The linked server is named after this same instance on localhost. Any earlier one of
            // that name is dropped together with its logins, then added again with local sa mapped
            // to remote sa.
            string linked = @"localhost\" + StandIn.Instance;
            server.Execute($@"if exists (select * from sys.servers where name = '{linked}') execute sp_dropserver '{linked}', 'droplogins'
                execute sp_addlinkedserver '{linked}'
                execute sp_addlinkedsrvlogin '{linked}', 'false', 'sa', 'sa', '{StandIn.SaPassword}'");

            // Four-part names must reach both a user database and the system catalog through the
            // link.
            Assert.Equal("14.0", server.GetDataCell($"select Version from [{linked}].StandInLinked.dbo.Settings"));
            Assert.Equal(1, server.GetDataCell($"select count(*) from [{linked}].master.sys.databases where name = 'StandInLinked'"));
            // A server name that is not linked must raise an Exception.
            Assert.Throws<Exception>(() => server.GetDataCell(@"select Version from [nowhere\X].StandInLinked.dbo.Settings"));
            server.Execute("drop database StandInLinked");
        }
    }
}
