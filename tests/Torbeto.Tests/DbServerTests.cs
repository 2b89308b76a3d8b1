/*
 * Tests LantaVio.DbServer against the configured SQL Server instance. Each test first calls
 * Request.Start to open a session, then works through DbServer.Main. The tests cover one batch
 * returning several result sets, many sessions alive at once, and how server and sign-in errors
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using LantaVio;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>LantaVio.DbServer, the site's connection, against the SQL Server stand-in.</summary>
    public class DbServerTests
    {
        [Fact]
        public void BatchWithVariablesCursorTryCatchAndTwoResults()
        {
            Request.Start("master", "sa", StandIn.SaPassword);
            var data = DbServer.Main.GetDataSet(new List<string> { @"
                declare @n int, @total int = 0, @caught nvarchar(200)
                create table #Amounts (Id int identity(1,1), Amount int)
                insert into #Amounts (Amount) values (10), (20), (30)
                declare C cursor local static for select Amount from #Amounts order by Id
                open C
                fetch C into @n
                while @@fetch_status = 0
                begin
                    set @total = @total + @n
                    fetch C into @n
                end
                close C
                deallocate C
                begin try
                    raiserror ('Klaida %s', 16, 1, 'X')
                end try
                begin catch
                    set @caught = error_message()
                end catch
                select @total Total, @caught Caught
                select Id, Amount from #Amounts where Amount > 10 order by Id
                drop table #Amounts" });

            // 10 + 20 + 30, added up by the cursor loop.
            Assert.Equal(60, data.Tables[0].Rows[0]["Total"]);
            // raiserror fills %s with 'X', and the catch block captures the resulting message.
            Assert.Equal("Klaida X", data.Tables[0].Rows[0]["Caught"]);
            // Only 20 and 30 pass the filter, so the second result set becomes a second DataTable.
            Assert.Equal(2, data.Tables[1].Rows.Count);
            Assert.Equal(20, data.Tables[1].Rows[0]["Amount"]);
            Assert.EndsWith("Backup", DbServer.Main.BackupDirectoryPath);
        }

        [Fact]
        public void EachSessionKeepsItsOwnConnectionBeyondWhatPostgreSqlAllows()
        {
            // A signed-in session holds its unpooled connection for its whole life, as SQL Server allows.
            var sessions = new List<DbServer>();
            // Each Request.Start gives DbServer.Main a new session object, which the list keeps
            // alive.
            for (int i = 0; i < 150; i++)
            {
                Request.Start("master", "sa", StandIn.SaPassword);
                sessions.Add(DbServer.Main);
            }
            // Queries only after all 150 are open, so every connection must still work at the same
            // time.
            foreach (var session in sessions) Assert.Equal("master", session.GetDataCell("select db_name()"));
            // Disconnecting releases the connections so they do not carry over into later tests.
            sessions.ForEach(session => session.Disconnect());
        }

        [Fact]
        public void ServerErrorsReachTheCallerInItsOwnWords()
        {
            Request.Start("master", "sa", StandIn.SaPassword);
            var missing = Assert.Throws<Exception>(() => DbServer.Main.GetDataTable("select * from NoSuchTable"));
            // The object name appears in lower case in the expected text.
            Assert.Contains("Invalid object name 'nosuchtable'", missing.Message);
            var raised = Assert.Throws<Exception>(() => DbServer.Main.Execute("raiserror ('Nurodytas vartotojas su byla nebedirba.', 16, 1)"));
            Assert.StartsWith("Nurodytas vartotojas su byla nebedirba.", raised.Message);

            // A wrong password does not fail here; the error only surfaces on the first query
            // below.
            Request.Start("master", "sa", "wrong password");
            var login = Assert.Throws<Exception>(() => DbServer.Main.GetDataTable("select 1"));
            Assert.StartsWith("Neteisingas vartotojo vardas arba slaptažodis.", login.Message);
        }
    }
}
