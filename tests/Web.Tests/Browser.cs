using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Torbeto.Tests
{
    /// <summary>A browser of the started site (Web/start.sh): it keeps cookies and posts forms back with their state.</summary>
    public class Browser
    {
        public static string Site => Environment.GetEnvironmentVariable("WEB_URL") ?? "http://127.0.0.1:8080";
        readonly HttpClient client;
        public string Url, Html;
        public HttpStatusCode Status;

        public Browser()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { Timeout = TimeSpan.FromMinutes(3) };
        }

        void Read(HttpResponseMessage response)
        {
            Status = response.StatusCode;
            Url = response.RequestMessage.RequestUri.PathAndQuery;
            Html = response.Content.ReadAsStringAsync().Result;
        }

        public Browser Get(string path)
        {
            Read(client.GetAsync(Site + path).Result);
            return this;
        }

        /// <summary>Follows the page's first link whose address starts with this text, as a click on it does.</summary>
        public Browser Follow(string address)
        {
            var m = Regex.Match(Html, "<a [^>]*href=\"((?:[^\"]*/)?" + Regex.Escape(HttpUtility.HtmlAttributeEncode(address)) + "[^\"]*)\"");
            if (!m.Success) throw new InvalidOperationException("No link to " + address + " on " + Url);
            return Get(new Uri(new Uri(Site + Url), HttpUtility.HtmlDecode(m.Groups[1].Value)).PathAndQuery);
        }

        /// <summary>The contents page with every group expanded by its "Išskleisti viską" button.</summary>
        public Browser Contents() => Get("/Add/Content.aspx").Click("ctl00$ContentPlaceHolder1$expList$ibPlus");

        /// <summary>Posts the form as a click on this image button does.</summary>
        public Browser Click(string imageButton) => Post(new Dictionary<string, string> { { imageButton + ".x", "1" }, { imageButton + ".y", "1" } });

        /// <summary>Posts the page's form with its hidden fields, the given fields and the pressed button.</summary>
        public Browser Post(IDictionary<string, string> fields) => Post(fields, form => new FormUrlEncodedContent(form));

        /// <summary>Posts the form as multipart, with this file's content in the named upload field.</summary>
        public Browser Upload(string field, string fileName, string content, IDictionary<string, string> fields) => Post(fields, form =>
        {
            var multipart = new MultipartFormDataContent();
            foreach (var f in form) multipart.Add(new StringContent(f.Value), f.Key);
            multipart.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), field, fileName);
            return multipart;
        });

        Browser Post(IDictionary<string, string> fields, Func<Dictionary<string, string>, HttpContent> body)
        {
            var form = Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            foreach (var f in fields) form[f.Key] = f.Value;
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            var target = new Uri(new Uri(Site + Url), action);
            Read(client.PostAsync(target, body(form)).Result);
            return this;
        }

        /// <summary>The text of the element with this id, tags stripped.</summary>
        public string Text(string id)
        {
            var m = Regex.Match(Html, "id=\"[^\"]*" + id + "\"[^>]*>(.*?)</", RegexOptions.Singleline);
            return m.Success ? HttpUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]+>", "")).Trim() : null;
        }

        /// <summary>Calls a web method as the pages' script proxies do: JSON in, JSON out.</summary>
        public string Call(string service, string method, string json)
        {
            var response = client.PostAsync(Site + "/Services/" + service + ".asmx/" + method, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
            Status = response.StatusCode;
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The page's text, entities decoded, tags and runs of white space each made one space.</summary>
        public string PlainText => Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(Html, "<[^>]+>", " ")), "\\s+", " ");

        /// <summary>Saves a cell's value as the cells' script does, through Update.UpdateValue.</summary>
        public string UpdateValue(string table, string column, int rowId, int type, string value, string format = "{0}", string oldValue = "", string docCode = "", bool writeNegative = false, object documentId = null) =>
            Call("Update", "UpdateValue", "{tableId:'" + table + "',columnId:'" + column + "',rowId:" + rowId + ",type:" + type + ",value:'" + value + "',formatExpression:'" + format +
                "',oldValue:'" + oldValue + "',docCode:'" + docCode + "',writeNegative:'" + (writeNegative ? "true" : "false") + "',documentId:" + (documentId ?? "null") + "}");

        /// <summary>The index of the page's first cell whose attributes (CellService.getCellAttributes) contain this text.</summary>
        public int CellIndex(string attributes)
        {
            int index = 0;
            while (!Call("CellService", "getCellAttributes", "{PageCellsKey:'" + PageCellsKey + "',index:" + index + "}").Contains(attributes)) index++;
            return index;
        }

        /// <summary>The new values CellService gives the cells related to this one after it changed.</summary>
        public string RelatedValues(int index) => Call("CellService", "getRelatedCellsValues", "{PageCellsKey:'" + PageCellsKey + "',index:" + index + "}");

        /// <summary>The session key of the page's cells, from the hidden pageName field TorbetoPage writes.</summary>
        public string PageCellsKey => Regex.Match(Html, "id=\"pageName\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;

        public Browser LogIn(string db, string user, string password) =>
            Get("/Login/Login.aspx").Post(new Dictionary<string, string> { { "txtDBName", db }, { "txtUserId", user }, { "txtPassword", password }, { "txtLogin", "Prisijungti" } });
    }
}
