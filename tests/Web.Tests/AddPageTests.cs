/*
 * Drives the audit file's working papers the way a logged-in user would, through a Browser that
 * follows links, posts forms and clicks buttons against one shared AuditPages database. Build runs
 * once for the class; it creates the database and the user that LoggedIn signs in as. Each test
 * starts from the contents page, follows links to a page and reads its plain text or HTML. Tests
 * write the rows they rely on with server.Execute and check the page or the database afterwards.
 * Nothing here resets the database between tests, so a test sets the values its expected figures
 * depend on instead of trusting earlier data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The working papers under ~/Add, opened after login.</summary>
    public class AddPageTests
    {
        /// <summary>
        /// A static initializer runs once, on first use of the class, so every test shares this
        /// database and sees the changes other tests made.
        /// </summary>
        static readonly Server server = Build();

        static Server Build()
        {
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditPages");
            // Adds the user that LoggedIn logs in as; the page texts below show this user's name
            // as the executor and verifier.
            server.Execute("execute AuditPages..spUserIns 'vadovas', 'Vida', 'Vadovė', 1");
            return server;
        }

        static Browser LoggedIn() => new Browser().LogIn("AuditPages", "vadovas", "vadovas");

        [Fact]
        public void EveryLinkOnTheContentsOpensItsWorkingPaper()
        {
            var browser = LoggedIn().Contents();
            // Takes the href of each anchor whose id contains lnkForm and HTML-decodes it, so that
            // &amp; in a query string becomes & before the link is requested.
            var links = Regex.Matches(browser.Html, "<a id=\"[^\"]*lnkForm[^\"]*\" href=\"([^\"]*)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();
            // The contents page must have exactly one such link per document that is not external.
            Assert.Equal(Convert.ToInt32(server.GetDataCell("select count(*) from AuditPages..Documents where IsExternal = 0")), links.Count);
            var withRemarks = new List<string>();
            foreach (var link in links)
            {
                browser.Get("/Add/" + link);
                // Checks both the status and that the final address still begins with the
                // requested page path, query string removed, so a redirect to another page also
                // fails and the message names the link.
                Assert.True(browser.Status == HttpStatusCode.OK && browser.Url.StartsWith("/Add/" + link.Split('?')[0]), link + " answered " + browser.Status + " at " + browser.Url);
                // Keeps only the dotted number from the link, e.g. "Page.aspx?docCode=5.1.1" gives
                // "5.1.1".
                if (browser.Html.Contains("id=\"ctl00_grdDocRsrRmr\"")) withRemarks.Add(Regex.Match(link, "docCode=([\\d.]+)").Groups[1].Value);
            }
            // The remarks summary lists each document that shows the remarks grid, besides 7.1 (the summary) and 7.3 (external).
            var listed = Regex.Matches(browser.Contents().Follow("DocRsrRmrSummary.aspx").PlainText, " (\\d+(?:\\.\\d+)+) - ").Cast<Match>().Select(m => m.Groups[1].Value);
            // Assert.Equal on sequences also compares order, so the summary must list documents in
            // contents order; Except also drops any repeated number from the listed side.
            Assert.Equal(withRemarks, listed.Except(new[] { "7.1", "7.3" }));
        }

        [Fact]
        public void TheHoursWorkedSummaryAddsUpEachWorkersDay()
        {
            // Ids 2 and 3 each take 1.5 hours on 2026-03-02, which the summary adds to 3,00 for
            // that day; id 5's half-hour verification on 2026-03-03 is a separate row with 0,50.
            server.Execute("update AuditPages..AdtProcedures set ExcUserId = 'vadovas', ExcDate = '2026-03-02', ExcDuration = 1.5 where Id in (2, 3)\r\n" +
                "update AuditPages..AdtProcedures set ExcUserId = 'vadovas', VrfUserId = 'vadovas', VrfDate = '2026-03-03', VrfDuration = 0.5 where Id = 5");
            var browser = LoggedIn().Contents().Follow("IntAdtPlan.aspx").Follow("IntAdtPlnHoursWorkedSummaryDownload.aspx");
            // The download is semicolon-separated, with a decimal comma and one line per worker,
            // day and role.
            Assert.Equal("Darbuotojas;Data;Bendras darbo laikas;Pareigos;\r\nVida Vadovė;2026-03-02;3,00;Vykdytojas;\r\nVida Vadovė;2026-03-03;0,50;Tikrintojas;", browser.Html.TrimEnd());
        }

        [Fact]
        public void TheRemarksSummaryShowsEachDocumentsRemarksAndTheConclusions()
        {
            server.Execute("update AuditPages..Documents set RsrRmrAdtReport = N'Atsargų likutis nepatvirtintas' where Id = 33\r\n" +
                "update AuditPages..AdtConclusions set Comment = N'Pasirinkta' where No = 2");
            var text = LoggedIn().Contents().Follow("DocRsrRmrSummary.aspx").PlainText;
            Assert.Contains("7.1 - Išlygos ir pastabos Auditoriaus išvadoje Išvados nėra Audito ataskaitoje Atsargų likutis nepatvirtintas", text);
            Assert.Contains("2 Sąlyginė nuomonė Pasirinkta", text);
            Assert.Contains("1 Besąlyginė nuomonė Išvados nėra", text);
        }

        [Fact]
        public void TheChangeLogSummaryListsTodaysChangesAndFiltersByDate()
        {
            var browser = LoggedIn();
            // A change saved through the cell editor is written to the change log, dated today.
            browser.UpdateValue("Documents", "Comment", 1, 0, "Suderinta", docCode: "1.1");
            var text = browser.Contents().Follow("LogSummary.aspx").PlainText;
            Assert.Contains("1.1 - Vidinis audito planas Documents.Comment " + DateTime.Today.ToString("yyyy-MM-dd"), text);
            Assert.Contains("Vida Vadovė Suderinta", text);
            Assert.DoesNotContain("Pakeitimų nėra.", text);

            // A from-date of tomorrow excludes today's change, so the page shows its empty-list
            // text.
            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$filter$ctl02$dtFrom", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") },
                { "ctl00$ContentPlaceHolder1$filter$btnFilter", "Filtruoti" } });
            Assert.Contains("Pakeitimų nėra.", browser.Html);
            Assert.DoesNotContain("Suderinta", browser.Html);
        }

        [Fact]
        public void TheCommentsSummaryListsCommentsAndDeletesOne()
        {
            var browser = LoggedIn();
            // The comment is added through the web service with its arguments as JSON; the summary
            // then shows the column in brackets.
            browser.Call("CommentService", "addComment", "{tableId:'Documents',columnId:'Conclusion',rowId:2,comment:'Trūksta parašo',docCode:'1.2'}");
            var text = browser.Contents().Follow("CommentsSummary.aspx").PlainText;
            Assert.Contains("1.2 - Darbo laiko planas [Documents].[Conclusion] " + DateTime.Today.ToString("yyyy-MM-dd"), text);
            Assert.Contains("Vida Vadovė Trūksta parašo", text);

            // Takes the name of the first image button inside the rDocuments repeater, which is
            // the delete button of the comment just added.
            string delete = Regex.Match(browser.Html, "<input type=\"image\" name=\"([^\"]*rDocuments[^\"]*)\"").Groups[1].Value;
            browser.Click(delete);
            Assert.Contains("Komentarų nėra.", browser.Html);
            // ColumnId is stored with brackets, so the count is 0 only if the comment row itself
            // was removed.
            Assert.Equal(0, Convert.ToInt32(server.GetDataCell("select count(*) from AuditPages..Comments where ColumnId = '[Conclusion]'")));
        }

        [Fact]
        public void TheWorkPlanAddsAndDeletesRowsAndNamesTheirUsersAndDocuments()
        {
            server.Execute("insert into AuditPages..WrkAdtPlan (No, WrkDescription, ExcUserId, DocumentId) values (1, N'Planuoti', 'vadovas', 2)");
            var browser = LoggedIn().Contents().Follow("WrkAdtPlan.aspx");
            Assert.Contains("1 Planuoti Vida Vadovė 1.2 - Darbo laiko planas Šalinti", browser.PlainText);

            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnInsert", "Nauja eilutė" } });
            // With one row numbered 1 already present, the inserted row gets No 2.
            Assert.Equal(2, Convert.ToInt32(server.GetDataCell("select max(No) from AuditPages..WrkAdtPlan")));

            // The first delete postback in the grid belongs to row 1, so only row 2 is left
            // afterwards.
            string delete = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*grdWrkAdtPlan[^&]+)&#39;").Groups[1].Value;
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", delete }, { "__EVENTARGUMENT", "" } });
            Assert.Equal("2", server.GetDataCell("select convert(varchar (10), No) from AuditPages..WrkAdtPlan"));

            // With the last row deleted, a new row is numbered 1.
            delete = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*grdWrkAdtPlan[^&]+)&#39;").Groups[1].Value;
            // Post returns the browser, so the insert is posted on the page returned after the
            // delete.
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", delete }, { "__EVENTARGUMENT", "" } })
                .Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnInsert", "Nauja eilutė" } });
            Assert.Equal("1", server.GetDataCell("select convert(varchar (10), No) from AuditPages..WrkAdtPlan"));
        }

        [Fact]
        public void TheResultsGeneralizationGroupsAFieldsProceduresByAssertion()
        {
            server.Execute("update AuditPages..AdtProcedures set Sum = 1250.5, Comment = N'Patikrinta' where Id = 2");
            var browser = LoggedIn().Contents().Follow("AdtRslGeneralizations.aspx");
            var text = browser.PlainText;
            // A Sum of 1250.5 is shown with a space as thousands separator and a decimal comma, as
            // 1 250,50.
            Assert.Contains("1 Egzistavimas 5.1.1 - Ilgalaikis turtas - audito programa 1 250,50 Patikrinta Neužpildytas ADD Išvada", text);
            Assert.Contains("2 Įvertinimas ir paskirstymas 5.1.1 - Ilgalaikis turtas - audito programa Neužpildytas ADD Neužpildytas ADD Neužpildytas ADD", text);
            // The assertion's group occupies three rows, which one cell spans with rowspan.
            Assert.Contains("rowspan='3'", browser.Html);
        }

        [Fact]
        public void TheCashAuditRecalculatesItsSumsWhenAQuantityIsSaved()
        {
            // Income of 100 with all note quantities cleared gives a note sum of 0,00 and a
            // difference of 100,00.
            server.Execute("update AuditPages..CshAudit set IncAmount = 100 where Id = 1\r\nupdate AuditPages..CshNotes set Quantity = null");
            var browser = LoggedIn().Contents().Follow("CshAudit.aspx");
            var text = browser.PlainText;
            Assert.Contains("Kasos pajamos 100,00 Kupiūrų suma 0,00 Skirtumas 100,00", text);

            int id = Convert.ToInt32(server.GetDataCell("select Id from AuditPages..CshNotes where Amount = 20"));
            // The cell's index is read before the update, because RelatedValues looks up the
            // refreshed cells by that index.
            int index = browser.CellIndex("\"TableId\":\"CshNotes\",\"ColumnId\":\"Quantity\",\"RowId\":" + id + ",");
            browser.UpdateValue("CshNotes", "Quantity", id, 1, "3", docCode: "4.7");
            var values = browser.RelatedValues(index);
            Assert.Contains("\"Value\":\"60,00\"", values);
            // Three notes of 20 give 60,00, and the difference becomes 100 - 60 = 40,00.
            Assert.Contains("\"Value\":\"40,00\"", values);
        }

        [Fact]
        public void TheAuditProgrammeShowsGroupTotalsAndExpandsAGroup()
        {
            server.Execute("update AuditPages..AdtProcedures set ExcUserId = 'vadovas', ExcDate = '2026-03-02', ExcDuration = 2 where Id = 2\r\n" +
                "update AuditPages..AdtProcedures set ExcDuration = 1.5 where Id = 3");
            var browser = LoggedIn().Contents().Follow("AdtPrograms.aspx");
            var text = browser.PlainText;
            // The group total adds Id 2's 2 hours and Id 3's 1.5 hours, giving 3,5, while its
            // procedures stay hidden until the group is expanded.
            Assert.Contains("1 Ilgalaikio turto procedūros 3,5 3,5 2026-03-02", text);
            Assert.DoesNotContain("Patikrinti ilgalaikio turto", text);

            // The first expand button on the page belongs to the first group.
            string expand = Regex.Match(browser.Html, "name=\"([^\"]*\\$imageButton)\"").Groups[1].Value;
            browser.Click(expand);
            text = browser.PlainText;
            Assert.Contains("1.1 Patikrinti ilgalaikio turto", text);
            Assert.Contains("5.1.1 - Ilgalaikis turtas - audito programa Egzistavimas Vida Vadovė", text);
            Assert.Contains("Iš viso 3,5 3,5 2026-03-02", text);
        }

        [Fact]
        public void TheWorkingTimePlanShowsEveryFieldsGroupAndExpandsOne()
        {
            server.Execute("update AuditPages..AdtProcedures set VrfUserId = 'vadovas', VrfDuration = 0.5 where Id = 5");
            var browser = LoggedIn().Contents().Follow("WrkTmPlan.aspx");
            var text = browser.PlainText;
            Assert.Contains("1 Ilgalaikio turto procedūros", text);
            Assert.Contains("2 Pinigų procedūros 1,5", text);
            Assert.DoesNotContain("Gauti banko patvirtinimus", text);

            var expanders = Regex.Matches(browser.Html, "name=\"([^\"]*\\$imageButton)\"");
            // The second expand button opens the second group, whose procedures were hidden
            // before.
            browser.Click(expanders[1].Groups[1].Value);
            text = browser.PlainText;
            Assert.Contains("2.1 Gauti banko patvirtinimus Pinigai", text);
            Assert.Contains("Vida Vadovė", text);
        }

        [Fact]
        public void TheInternalAuditPlanTotalsTheProceduresAndFiltersByWhoDoesThem()
        {
            // Clears every executor and duration first, so only Id 3's 4 hours count in the
            // executed column.
            server.Execute("update AuditPages..AdtProcedures set ExcUserId = null, ExcDuration = null\r\nupdate AuditPages..AdtProcedures set ExcUserId = 'vadovas', ExcDuration = 4 where Id = 3");
            var browser = LoggedIn().Contents().Follow("IntAdtPlan.aspx");
            var text = browser.PlainText;
            Assert.Contains("1 Ilgalaikio turto procedūros 3,5 4,0", text);
            Assert.Contains("2 Pinigų procedūros", text);
            Assert.Contains("Iš viso 5,0 4,0", text);

            // Filtering by this executor hides the second group, which has no procedure assigned
            // to the user.
            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$filter$ctl02$ddlExcUser", "vadovas" },
                { "ctl00$ContentPlaceHolder1$filter$btnFilter", "Filtruoti" } });
            text = browser.PlainText;
            Assert.Contains("1 Ilgalaikio turto procedūros", text);
            Assert.DoesNotContain("2 Pinigų procedūros", text);
            // A new visit starts unfiltered, as its filter shows.
            Assert.Contains("2 Pinigų procedūros", browser.Contents().Follow("IntAdtPlan.aspx").PlainText);
        }

        [Fact]
        public void AWorkingPaperShowsItsDocumentsTitleCommentConclusionAndRemarks()
        {
            server.Execute("update AuditPages..Documents set Comment = N'Peržiūrėti', Conclusion = N'Tvarkinga', HasRsrRmr = 1, RsrRmrAdtConclusion = N'Be išlygų' where Id = 22");
            var text = LoggedIn().Contents().Follow("CnsData.aspx").PlainText;
            Assert.Contains("4.9 Konsolidavimo duomenys", text);
            Assert.Contains("Komentaras Peržiūrėti Išvada Tvarkinga", text);
            Assert.Contains("Išlygos ir pastabos Auditoriaus išvadoje Be išlygų Audito ataskaitoje", text);
        }

        [Fact]
        public void TheMemorandumListsEachDocumentsMarkedQuestions()
        {
            server.Execute("update AuditPages..Questionaries set Comment = N'Statybos licencija' where Id = 8");
            var browser = LoggedIn().Contents().Follow("Memorandum.aspx");
            var text = browser.PlainText;
            Assert.Contains("Kliento veiklos informacija Nr. Klausimas Komentaras 1 Pramonės šaka ir reguliavimas 2 Įmonės pobūdis Vidiniai kliento duomenys", text);
            Assert.Contains("Galimi audito įvertinimai Nr. Klausimas Komentaras 1 Sutarties sąlygos 2 Nepriklausomumas", text);

            // Picks an expand button inside the rptIntCstData repeater only, so just that
            // section's questions open.
            string expand = Regex.Match(browser.Html, "name=\"([^\"]*rptIntCstData[^\"]*\\$imageButton)\"").Groups[1].Value;
            browser.Click(expand);
            text = browser.PlainText;
            Assert.Contains("1.1 Ar įmonės veiklai taikomi specialūs reikalavimai? Statybos licencija", text);
            Assert.DoesNotContain("Ar rinkoje vyksta reikšmingi pokyčiai?", text);
        }

        [Fact]
        public void TheCompanysFactualDataSumsEachLineAndRefreshesWhenOneChanges()
        {
            // Account 4's balance of 500 against row 7's client figure of 450 gives the difference
            // 50,00 shown on the line and its total.
            server.Execute("update AuditPages..Accounts set IntBalance = 500 where Id = 4\r\nupdate AuditPages..BlnProfit set ClnBlnBfrAdtSum = 450 where Id = 7");
            var browser = LoggedIn().Contents().Follow("PrgRprCmpFctData.aspx");
            Assert.Contains("B TRUMPALAIKIS TURTAS 450,00 500,00 0,00 500,00 50,00 Turtas 450,00 500,00 0,00 500,00 50,00", browser.PlainText);

            var expanders = Regex.Matches(browser.Html, "name=\"([^\"]*\\$imageButton)\"");
            // The second expand button opens the group under B, showing its line with the same
            // figures.
            browser.Click(expanders[1].Groups[1].Value);
            Assert.Contains("B.III Pinigai ir pinigų ekvivalentai 450,00 500,00 0,00 500,00 50,00 5.2.4 Turtas", browser.PlainText);

            int index = browser.CellIndex("\"TableId\":\"BlnProfit\",\"ColumnId\":\"ClnBlnBfrAdtSum\",\"RowId\":7,");
            // Changing 450 to 480 refreshes the related cells: the new figure 480,00 and the
            // difference 500 - 480 = 20,00.
            browser.UpdateValue("BlnProfit", "ClnBlnBfrAdtSum", 7, 1, "480", format: "{0:N2}", oldValue: "450");
            var values = browser.RelatedValues(index);
            Assert.Contains("\"Value\":\"480,00\"", values);
            Assert.Contains("\"Value\":\"20,00\"", values);
        }
    }
}
