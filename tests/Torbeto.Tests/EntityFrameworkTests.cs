/*
 * Tests the Entity Framework UnitOfWork against a freshly created audit database. Each unit of
 * work is opened after Request.Start on that database, and the tests check that saved settings are
 * read back by a new unit of work. They also save a question inside an explicit transaction, check
 * its full number, and delete it through a second, nested unit of work.
 */
using System.Linq;
using Torbeto.Domain.Questionaries;
using Torbeto.Repository.MsSql;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The Entity Framework repositories on an audit file, through the SQL Server stand-in.</summary>
    public class EntityFrameworkTests
    {
        static UnitOfWork Open()
        {
            // The fourth argument, 0, is the value the licence test varies.
            Request.Start("AuditEntities", "sa", StandIn.SaPassword, 0);
            return new UnitOfWork();
        }

        [Fact]
        public void UnitOfWorkReadsAndSavesAnAuditFile()
        {
            // Drops and rebuilds the database, so the test always starts from the application's
            // own initial data.
            AuditFile.Create("AuditEntities");
            using (var db = Open())
            {
                Assert.Equal("AuditEntities", db.FileSettings.GetFileSettingsView().FileName);
                var settings = db.FileSettings.GetAll().First();
                settings.AdtCmpName = "UAB Esybės";
                settings.Year = 2025;
                db.FileSettings.SaveFileSettings(settings);
                // Complete saves the changes, and the next unit of work reads the new name back.
                db.Complete();
            }
            using (var db = Open())
            {
                Assert.Equal("UAB Esybės", db.FileSettings.GetFileSettingsView().AdtCmpName);
                db.StartTran();
                db.QstQuestions.SaveQstQuestion(new QstQuestionItemView { ParentId = 1, DocumentId = 4, No = 3, Question = "Ar sutartis galioja?", Group = false });
                db.CommitTran();
                var added = db.QstQuestions.GetQstQuestions(4, new[] { 1 }, false).Single(q => q.Question == "Ar sutartis galioja?");
                // The full number combines the parent's number with the question's No of 3.
                Assert.Equal("1.3", added.FllNo);
                // Deletes through a separate unit of work while db is still open; that unit of
                // work never calls Complete.
                using (var other = Open()) other.QstQuestions.DeleteQstQuestion(added.Id.Value);
            }
            using (var db = Open())
                Assert.Equal(3, db.QstQuestions.GetQstQuestions(4, new[] { 1 }, false).Count);
        }
    }
}
