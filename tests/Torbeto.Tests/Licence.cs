using System.IO;
using System.Web;
using System.Web.SessionState;
using Torbeto.Repository.MsSql;
using Xunit;

namespace Torbeto.Tests
{
    public class LicenceTests
    {
        static void StartRequest(object logDays)
        {
            // Entity Framework reads the application's configuration once; read it before the
            // request makes System.Web's configuration, which needs a hosted site, the current one.
            new System.Data.Entity.DbContext("Data Source=.").Dispose();
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            context.Session["DBName"] = "NoSuchAuditFile";
            context.Session["UserId"] = "nobody";
            context.Session["Password"] = "wrong";
            context.Session["LogDays"] = logDays;
        }

        [Fact]
        public void WithoutAValidLicenceAccessLastsTwoDaysOfLog()
        {
            GlobalSettings.DbSeverInstance = "NOSUCHINSTANCE";
            StartRequest(2);
            using (var db = new UnitOfWork())
            {
                Assert.False(db.FileSettings.HasValidLicence(false));
                Assert.True(db.FileSettings.HasMenuAccess(false));
            }
            StartRequest(3);
            using (var db = new UnitOfWork())
                Assert.False(db.FileSettings.HasMenuAccess(false));
        }
    }
}
