/*
 * Drives the site through a Browser helper: it opens pages, posts WebForms fields, and then checks
 * the URL it lands on, its HTML, or the text of a named label. The static field's initializer runs
 * Build. Build creates a file named AuditSite on a connected server and adds three users through
 * spUserIns. The tests then log in as those users.
 */
using System.Collections.Generic;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The site's entry: the root, logging in and out, the error page, the password.</summary>
    public class SiteTests
    {
        /// <summary>
        /// Holds the server that Build returns. The field exists so that its initializer runs the
        /// shared setup.
        /// </summary>
        static readonly object built = Build();

        static object Build()
        {
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditSite");
            // One batch runs two spUserIns calls separated by CRLF. The login test expects
            // 'buvusi' to be refused as no longer working.
            server.Execute("execute AuditSite..spUserIns 'vadovas', 'Vida', 'Vadovė', 1\r\nexecute AuditSite..spUserIns 'buvusi', 'Ona', 'Buvusi', 5");
            // Drops a server login named keitejas, if one exists, in the same batch that adds that
            // user again.
            server.Execute("if exists (select * from sys.server_principals where name = 'keitejas') drop login keitejas\r\nexecute AuditSite..spUserIns 'keitejas', 'Kęstas', 'Keitėjas', 2");
            return server;
        }

        [Fact]
        public void TheRootSendsAVisitorToTheLoginPage()
        {
            var browser = new Browser().Get("/Default.aspx");
            Assert.StartsWith("/Login/Login.aspx", browser.Url);
        }

        [Fact]
        public void LoggingInOpensTheContentsAndLoggingOutEndsTheSession()
        {
            var browser = new Browser().LogIn("AuditSite", "vadovas", "vadovas");
            Assert.StartsWith("/Add/Content.aspx", browser.Url);
            Assert.Contains("Audito planavimas", browser.Html);

            // Posts the postback fields that name the log-out link as the event target, which is
            // what clicking the link sends.
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$lnkBtnLogOut" }, { "__EVENTARGUMENT", "" } });
            Assert.StartsWith("/Login/Login.aspx", browser.Url);
            // Once logged out, a new request for the contents page lands back on the login page.
            Assert.StartsWith("/Login/Login.aspx", browser.Get("/Add/Content.aspx").Url);
        }

        [Fact]
        public void LoginRefusesWhatItChecks()
        {
            // Each case uses a new Browser, so no session carries over. An empty file name has its
            // own message, while an empty user name and a wrong password share one.
            Assert.Equal("Nenurodyta byla.", new Browser().LogIn("", "vadovas", "vadovas").Text("lblMessage"));
            Assert.StartsWith("Neteisingas vartotojo vardas arba slaptažodis.", new Browser().LogIn("AuditSite", "", "x").Text("lblMessage"));
            Assert.StartsWith("Neteisingas vartotojo vardas arba slaptažodis.", new Browser().LogIn("AuditSite", "vadovas", "blogas").Text("lblMessage"));
            Assert.StartsWith("Nurodytas vartotojas su byla nebedirba.", new Browser().LogIn("AuditSite", "buvusi", "buvusi").Text("lblMessage"));
        }

        [Fact]
        public void TheErrorPageShowsTheErrorItIsGiven()
        {
            var browser = new Browser().Get("/Error.aspx?errorSrc=/Add/Content.aspx&errorMsg=Bylos%20klaida");
            Assert.Equal("Bylos klaida", browser.Text("lblErrorMsg"));
            Assert.Equal("/Add/Content.aspx", browser.Text("lblErrorSource"));
        }

        [Fact]
        public void AFailingPageShowsTheErrorPageWithItsMessageAndSource()
        {
            // The test expects the non-numeric AdtFieldId to produce this format message on the
            // error page, together with the requested path and query.
            var browser = new Browser().LogIn("AuditSite", "vadovas", "vadovas").Get("/Add/AdtPrograms.aspx?AdtFieldId=x");
            Assert.StartsWith("/Error.aspx", browser.Url);
            Assert.Equal("Input string was not in a correct format.", browser.Text("lblErrorMsg"));
            Assert.Equal("/Add/AdtPrograms.aspx?AdtFieldId=x", browser.Text("lblErrorSource"));
            // Assert.Matches takes a regular expression, so the '?' is escaped. The back link
            // returns to the failing URL.
            Assert.Matches("<a id=\"hplBack\" href=\"/Add/AdtPrograms.aspx\\?AdtFieldId=x\">Grįžti</a>", browser.Html);
        }

        [Fact]
        public void ChangePasswordThenLogInWithTheNewOne()
        {
            var browser = new Browser().LogIn("AuditSite", "keitejas", "keitejas").Get("/Add/ChangePwd.aspx");
            var fields = new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtOldPassword", "keitejas" }, { "ctl00$ContentPlaceHolder1$txtNewPassword", "Naujas1" },
                { "ctl00$ContentPlaceHolder1$txtCnfNewPassword", "Kitas1" }, { "ctl00$ContentPlaceHolder1$btnSubmint", "Keisti" } };
            Assert.Equal("Naujas slaptažodis ir naujo slaptažodžio patvirtinimas nesutampa.", browser.Post(fields).Text("lblMessage"));
            fields["ctl00$ContentPlaceHolder1$txtCnfNewPassword"] = "Naujas1";
            Assert.Equal("Slaptažodis pakeistas sėkmingai.", browser.Post(fields).Text("lblMessage"));

            // New Browsers confirm that the new password now logs in and the old one is refused.
            Assert.StartsWith("/Add/Content.aspx", new Browser().LogIn("AuditSite", "keitejas", "Naujas1").Url);
            Assert.StartsWith("Neteisingas", new Browser().LogIn("AuditSite", "keitejas", "keitejas").Text("lblMessage"));
        }
    }
}
