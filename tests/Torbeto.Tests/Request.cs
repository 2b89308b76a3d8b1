using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Torbeto.Tests
{
    /// <summary>A web request with a session, as the site's pages and services see it.</summary>
    public static class Request
    {
        static readonly System.Reflection.FieldInfo configSystem =
            typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        static readonly object applicationConfig = configSystem.GetValue(null);

        public static void Start(string dbName, string userId, string password, object logDays = null)
        {
            // Entity Framework and System.Transactions read the application's configuration once; read it before the
            // request makes System.Web's configuration, which needs a hosted site, the current one.
            new System.Data.Entity.DbContext("Data Source=.").Dispose();
            System.Transactions.TransactionManager.DefaultTimeout.ToString();
            Torbeto.Repository.MsSql.GlobalSettings.DbSeverInstance = StandIn.Instance;
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            // Mono's System.Web takes over the configuration, which outside a hosted site it cannot
            // read; the test host's own configuration stays in use.
            configSystem.SetValue(null, applicationConfig);
            context.Session["DBName"] = dbName;
            context.Session["UserId"] = userId;
            context.Session["Password"] = password;
            context.Session["LogDays"] = logDays;
        }
    }
}
