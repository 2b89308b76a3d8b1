using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;

namespace Torbeto.Tests
{
    /// <summary>
    /// Headless Chromium (Debian's chromium and chromium-driver) driven over WebDriver, for the jobs the pages'
    /// own scripts do: it clicks and types as a user does, and the page calls its web methods itself.
    /// </summary>
    public class Chromium : IDisposable
    {
        static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        readonly Process driver;
        readonly string session;
        readonly string address;

        public Chromium()
        {
            int port = 9515 + Process.GetCurrentProcess().Id % 1000;
            address = "http://127.0.0.1:" + port;
            driver = Process.Start(new ProcessStartInfo("chromedriver", "--port=" + port) { UseShellExecute = false, RedirectStandardOutput = true });
            var arguments = new[] { "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync" };
            for (int i = 0; session == null; i++)
                try { session = (string)Send("POST", "", new { capabilities = new { alwaysMatch = new Dictionary<string, object> { { "goog:chromeOptions", new { binary = "/usr/bin/chromium", args = arguments } } } } })["sessionId"]; }
                catch (WebException) when (i < 50) { Thread.Sleep(200); }
        }

        dynamic Send(string method, string path, object body)
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string url = address + "/session" + (session == null ? "" : "/" + session) + path;
                return json.Deserialize<Dictionary<string, object>>(method == "DELETE" ? client.UploadString(url, method, "") : client.UploadString(url, method, json.Serialize(body)))["value"];
            }
        }

        public Chromium Go(string path) { Send("POST", "/url", new { url = Browser.Site + path }); return this; }

        /// <summary>The page's first element this CSS selector finds, waited for as the page's scripts may draw it late.</summary>
        public string Find(string selector)
        {
            for (int i = 0; ; i++)
                try { return (string)Send("POST", "/element", new { @using = "css selector", value = selector })["element-6066-11e4-a52e-4f735466cecf"]; }
                catch (WebException) when (i < 100) { Thread.Sleep(100); }
        }

        public Chromium Click(string selector) { Send("POST", "/element/" + Find(selector) + "/click", new { }); return this; }

        public Chromium Type(string selector, string text) { Send("POST", "/element/" + Find(selector) + "/value", new { text }); return this; }

        /// <summary>Runs a script in the page; an asynchronous one answers through its last argument, the callback.</summary>
        public object Run(string script, bool asynchronous = false) => Send("POST", asynchronous ? "/execute/async" : "/execute/sync", new { script, args = new object[0] });

        /// <summary>Waits until the page's script says true.</summary>
        public void WaitFor(string condition)
        {
            for (int i = 0; !true.Equals(Run("return " + condition)); i++)
                if (i < 100) Thread.Sleep(100); else throw new TimeoutException(condition);
        }

        public Chromium LogIn(string db, string user, string password) =>
            Go("/Login/Login.aspx").Type("#txtDBName", db).Type("#txtUserId", user).Type("#txtPassword", password).Click("#txtLogin");

        public void Dispose()
        {
            try { Send("DELETE", "", null); } finally { driver.Kill(); }
        }
    }
}
