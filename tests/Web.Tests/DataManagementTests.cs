/*
 * Drives the data management pages of the web site through a scripted Browser against one shared
 * audit database, checking access rules, file settings, licence handling, the theme and the add,
 * change and delete cycle of each reference list. A single static Server is built once, with a
 * file named AuditData and two users of roles 1 and 2, and every test logs in afresh against it.
 * Most list tests go through AddChangeDelete, which posts form fields built by Fields and then
 * checks both the rendered page text and the database rows, removing each record it adds so later
 * tests see the file's starting lists.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The data management pages under ~/DataManagement, which only role 1 may open.</summary>
    public class DataManagementTests
    {
        /// <summary>
        /// Shared by every test in the class and built once when the type is first used, so records
        /// left behind by one test stay visible to the others.
        /// </summary>
        static readonly Server server = Build();

        static Server Build()
        {
            // The connected server comes first because AuditFile.Create and the user inserts below
            // run through it.
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditData");
            // One batch adds two users, the first with role 1 and the second with role 2, so tests
            // can compare what each role is allowed to open.
            server.Execute("execute AuditData..spUserIns 'vadovas', 'Vida', 'Vadovė', 1\r\nexecute AuditData..spUserIns 'auditor', 'Rasa', 'Auditorė', 2");
            return server;
        }

        /// <summary>
        /// Passes the user name as both the second and third argument of LogIn; without an argument
        /// it logs in as the role 1 user.
        /// </summary>
        static Browser LoggedIn(string user = "vadovas") => new Browser().LogIn("AuditData", user, user);

        [Fact]
        public void TheFilePageEditsTheFilesDataAndRefusesALicenceThatDoesNotDecrypt()
        {
            var browser = LoggedIn().Get("/DataManagement/AdtData.aspx");
            Assert.Contains("Audito įmonė Klientas Užduotis Metai Bylos Nr. Būsena Ruošiama naudojimui Licencija", browser.PlainText);
            Assert.Contains("src=\"../scripts/AdtData.js\"", browser.Html);

            // The cell's index is taken before the update so RelatedValues can read back that same
            // cell once the value has changed.
            int index = browser.CellIndex("\"TableId\":\"Settings\",\"ColumnId\":\"AdtCmpName\",");
            browser.UpdateValue("Settings", "AdtCmpName", 1, 0, "UAB Auditas");
            Assert.Contains("\"Value\":\"UAB Auditas\"", browser.RelatedValues(index));

            // The payload is not a licence, so the service call must fail with HTTP 500 and an
            // error text that mentions salted OpenSSL.
            string refused = browser.Call("CommonService", "DecryptAndSaveFileSettings", "{payload:'bm90IGEgbGljZW5jZQ=='}");
            Assert.Equal(HttpStatusCode.InternalServerError, browser.Status);
            Assert.Contains("salted OpenSSL", refused);
            // A refused licence must leave the Licence column unset, which the database returns as
            // DBNull rather than null.
            Assert.Equal(DBNull.Value, server.GetDataCell("select Licence from AuditData..Settings"));
        }

        [Fact]
        public void AUserOfAnotherRoleIsSentBackToTheLogin()
        {
            // The role 2 user is redirected to the login page, while the role 1 user reaches
            // Default.aspx with no redirect.
            var browser = LoggedIn("auditor").Get("/DataManagement/AdtData.aspx");
            Assert.Contains("/Login/Login.aspx", browser.Url);
            Assert.Contains("/DataManagement/Default.aspx", LoggedIn().Get("/DataManagement/Default.aspx").Url);
        }

        [Fact]
        public void AFileInUseForMoreThanTwoDaysWithoutALicenceOpensOnlyItsLicencePage()
        {
            // A separate file is used so that locking it does not affect the tests that share
            // AuditData.
            AuditFile.Create(server, "AuditLocked");
            // Two Settings log entries five days apart mean the file has been in use for more than
            // two days, and no licence is ever stored for it.
            server.Execute("execute AuditLocked..spUserIns 'vadovas', 'Vida', 'Vadovė', 1\r\n" +
                "insert into AuditLocked..Log (DtTime, TableId, ColumnId, RowId, Action, UserId) values ('2026-01-01', 'Settings', 'Task', 1, 1, 'vadovas'), ('2026-01-06', 'Settings', 'Task', 1, 1, 'vadovas')");
            var browser = new Browser().LogIn("AuditLocked", "vadovas", "vadovas");
            // Right after login the role 1 user lands on the licence page instead of the usual
            // start page.
            Assert.Contains("/DataManagement/AdtData.aspx", browser.Url);
            // A page outside DataManagement also redirects back to the licence page, so the lock
            // holds for the whole site and not just the login.
            Assert.Contains("/DataManagement/AdtData.aspx", browser.Get("/Add/CnsData.aspx").Url);
        }

        /// <summary>
        /// Turns name and value pairs into posted form fields; an odd number of arguments makes
        /// pairs[i + 1] throw IndexOutOfRangeException.
        /// </summary>
        static Dictionary<string, string> Fields(params string[] pairs)
        {
            var fields = new Dictionary<string, string>();
            // Each name gets the content placeholder's prefix, so a call such as Fields("txtNo",
            // "3") posts the key ctl00$ContentPlaceHolder1$txtNo with the value 3. A repeated name
            // keeps its last value.
            for (int i = 0; i < pairs.Length; i += 2) fields["ctl00$ContentPlaceHolder1$" + pairs[i]] = pairs[i + 1];
            return fields;
        }

        /// <summary>On an Edit page: refuses the form with an empty required field, adds a record, changes it;
        /// on its View page: lists each and deletes the record with the button of its row.</summary>
        void AddChangeDelete(string entity, string refusal, Dictionary<string, string> empty, Dictionary<string, string> added, string listedAdded,
            string idSql, Dictionary<string, string> changed, string listedChanged, string editPage = null, Browser browser = null, string viewPage = null)
        {
            // With no editPage given, the entity "Assertions" opens
            // /DataManagement/AssertionsEdit.aspx; the view page defaults to the same entity name
            // followed by View.
            editPage = "/DataManagement/" + (editPage ?? entity + "Edit") + ".aspx";
            // The form with the empty required field is posted first, and the refusal message has
            // to appear before anything is added.
            browser = (browser ?? LoggedIn()).Get(editPage).Post(empty);
            Assert.Contains(refusal, browser.PlainText);
            browser.Post(added);
            // A valid add redirects to the view page, and listedAdded usually also includes a row
            // the file already had, so the new row must follow it directly in the list.
            Assert.Contains("/DataManagement/" + (viewPage ?? entity + "View") + ".aspx", browser.Url);
            Assert.Contains(listedAdded, browser.PlainText);

            // The new record's Id comes from the database, because the page text does not show it.
            int id = Convert.ToInt32(server.GetDataCell(idSql));
            // Opening the edit page with ?id= loads the existing record, so posting the changed
            // fields updates that record instead of adding a new one.
            browser.Get(editPage + "?id=" + id).Post(changed);
            Assert.Contains(listedChanged, browser.PlainText);

            // Cuts the HTML at this record's edit link, so the first image input found after it is
            // the delete button in the same row.
            string row = browser.Html.Substring(browser.Html.IndexOf("Edit.aspx?id=" + id + "'"));
            string delete = Regex.Match(row, "<input type=\"image\" name=\"([^\"]+)\"").Groups[1].Value;
            // An image button counts as clicked in ASP.NET WebForms when the post carries its
            // name.x and name.y coordinates, so the values themselves do not matter.
            browser.Post(new Dictionary<string, string> { { delete + ".x", "1" }, { delete + ".y", "1" } });
            Assert.DoesNotContain(listedChanged, browser.PlainText);
            // min(Id) always returns exactly one row, holding NULL once the record is gone; the
            // DBNull that comes back is not an int, so "as int?" gives null.
            Assert.Null(server.GetDataCell(idSql.Replace("select Id", "select min(Id)")) as int?);
        }

        /// <summary>
        /// Numbers are typed with a comma decimal ("0,5"), and the list shows them with two
        /// decimals and a percent sign ("0,50 %").
        /// </summary>
        [Fact]
        public void SignificanceLevelGroupsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("SgnLvlGroups", "Nenurodytas pavadinimas.",
                Fields("tbNo", "5", "tbDescription", "", "tbMinRate", "1", "tbMaxRate", "2", "tbRtIncrement", "0,5", "btnSubmit", "Įrašyti"),
                Fields("tbNo", "5", "tbDescription", "Atsargos", "tbMinRate", "1", "tbMaxRate", "2", "tbRtIncrement", "0,5", "btnSubmit", "Įrašyti"),
                "4 Pelnas prieš apmokestinimą 100,00 % 300,00 % 25,00 % 5 Atsargos 1,00 % 2,00 % 0,50 %",
                "select Id from AuditData..SgnLvlGroups where No = 5",
                Fields("tbNo", "5", "tbDescription", "Atsargos ir pinigai", "tbMinRate", "1", "tbMaxRate", "3", "tbRtIncrement", "0,5", "btnSubmit", "Įrašyti"),
                "5 Atsargos ir pinigai 1,00 % 3,00 % 0,50 %");

        [Fact]
        public void AssertionsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("Assertions", "Nenurodytas aprašas.",
                Fields("tbDescription", "", "txtMtdReference", "M-1", "btnSubmit", "Įrašyti"),
                Fields("tbDescription", "Pateikimas", "txtMtdReference", "M-1", "btnSubmit", "Įrašyti"),
                "Tikslumas Pateikimas M-1",
                "select Id from AuditData..Assertions where MtdReference = 'M-1'",
                Fields("tbDescription", "Pateikimas ir atskleidimas", "txtMtdReference", "M-1", "btnSubmit", "Įrašyti"),
                "Pateikimas ir atskleidimas M-1");

        [Fact]
        public void ControlQuestionsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("AdtFieldsControlQuestions", "Nenurodytas aprašymas.",
                Fields("txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("txtDescription", "Ar gauti patvirtinimai?", "btnSubmit", "Įrašyti"),
                "Ar gauti patvirtinimai?",
                "select Id from AuditData..AdtPrgSmmTypes where Description like 'Ar gauti%'",
                Fields("txtDescription", "Ar gauti visi patvirtinimai?", "btnSubmit", "Įrašyti"),
                "Ar gauti visi patvirtinimai?");

        /// <summary>
        /// The new document sits under parent 7, so the list numbers it 7.9.
        /// </summary>
        [Fact]
        public void ExternalDocumentsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("ExternalDocuments", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "7", "txtNo", "9", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "7", "txtNo", "9", "txtDescription", "Teisininko raštas", "btnSubmit", "Įrašyti"),
                "7.9 Teisininko raštas",
                "select Id from AuditData..Documents where Description like 'Teisininko%'",
                Fields("ddlParentId", "7", "txtNo", "9", "txtDescription", "Teisininko atsakymas", "btnSubmit", "Įrašyti"),
                "7.9 Teisininko atsakymas");

        /// <summary>
        /// An empty ddlParentId adds a top-level group, which is why the Id query also checks
        /// ParentId is null.
        /// </summary>
        [Fact]
        public void DocumentGroupsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("DocGroups", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "", "txtNo", "9", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtNo", "9", "txtDescription", "Kiti dokumentai", "btnSubmit", "Įrašyti"),
                "8 Suvestinės 9 Kiti dokumentai",
                "select Id from AuditData..DocGroups where No = 9 and ParentId is null",
                Fields("ddlParentId", "", "txtNo", "9", "txtDescription", "Kiti darbo dokumentai", "btnSubmit", "Įrašyti"),
                "9 Kiti darbo dokumentai");

        /// <summary>
        /// The edit page name differs from the entity, so only the edit page is overridden; the
        /// list is still expected at AdtFieldsView.aspx.
        /// </summary>
        [Fact]
        public void AuditFieldsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("AdtFields", "Nenurodytas numeris.",
                Fields("txtNo", "", "txtDescription", "Atsargos", "txtGntDescription", "Atsargų", "ddlDocGroupId", "5", "cbHasTrn", "on", "btnSubmit", "Įrašyti"),
                Fields("txtNo", "3", "txtDescription", "Atsargos", "txtGntDescription", "Atsargų", "ddlDocGroupId", "5", "cbHasTrn", "on", "btnSubmit", "Įrašyti"),
                "3 Atsargos Atsargų",
                "select Id from AuditData..AdtFields where No = 3",
                Fields("txtNo", "3", "txtDescription", "Atsargos ir žaliavos", "txtGntDescription", "Atsargų ir žaliavų", "ddlDocGroupId", "5", "cbHasTrn", "on", "btnSubmit", "Įrašyti"),
                "3 Atsargos ir žaliavos Atsargų ir žaliavų", "MngAdtFieldsEdit");

        [Fact]
        public void AnAuditFieldsPagesOpenFromTheContentsOnceAddedOrChanged()
        {
            // The first save ticks cbHasSmr and cbHasTrn, and the change below adds cbHasAnlDt, so
            // links that depend on the saved flags have to appear after both an add and a change.
            var fields = Fields("txtNo", "4", "txtDescription", "Skolos", "txtGntDescription", "Skolų", "ddlDocGroupId", "5", "cbHasSmr", "on", "cbHasTrn", "on", "btnSubmit", "Įrašyti");
            var browser = LoggedIn().Get("/DataManagement/MngAdtFieldsEdit.aspx").Post(fields);
            int id = Convert.ToInt32(server.GetDataCell("select Id from AuditData..AdtFields where No = 4"));
            fields["ctl00$ContentPlaceHolder1$cbHasAnlDt"] = "on";
            browser.Get("/DataManagement/MngAdtFieldsEdit.aspx?id=" + id).Post(fields);
            foreach (var page in new[] { "AdtPrograms", "AdtRslGeneralizations", "FldAudit", "Turnovers", "AnalyticalData" })
            {
                // Follows the contents link whose address holds this field's Id; the trailing &
                // stops a matching Id from matching a longer one, for example 4 against 45.
                browser.Contents().Follow(page + ".aspx?AdtFieldId=" + id + "&");
                Assert.True(browser.Status == HttpStatusCode.OK && browser.Url.StartsWith("/Add/" + page + ".aspx"), page + " answered " + browser.Status + " at " + browser.Url);
                // Only the generalisations page has to render the grdDocRsrRmr grid, so every
                // other page in the loop must not contain it.
                Assert.Equal(page == "AdtRslGeneralizations", browser.Html.Contains("id=\"ctl00_grdDocRsrRmr\""));
            }
            // This record is added without the shared AddChangeDelete cycle, so it is removed here
            // directly with the stored procedure.
            server.Execute("execute AuditData..spAdtFieldsDel " + id);
        }

        [Fact]
        public void InternalCustomerDataGroupsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("IntCstData", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Klientai", "cbMemorandum", "on", "btnSubmit", "Įrašyti"),
                "2 Veikla Taip 3 Klientai Taip",
                "select Id from AuditData..IntCstData where No = 3 and ParentId is null",
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Pagrindiniai klientai", "btnSubmit", "Įrašyti"),
                "3 Pagrindiniai klientai");

        /// <summary>
        /// Here the required field is the number, so the refused form has a description but an
        /// empty txtNo.
        /// </summary>
        [Fact]
        public void PossibleAuditEstimationsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("PsbDoAdtEstimations", "Nenurodytas numeris.",
                Fields("ddlParentId", "", "txtNo", "", "txtDescription", "Tęstinumas", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Tęstinumas", "btnSubmit", "Įrašyti"),
                "2 Nepriklausomumas Taip 3 Tęstinumas",
                "select Id from AuditData..PsbDoAdtEstimations where No = 3 and ParentId is null",
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Veiklos tęstinumas", "cbMemorandum", "on", "btnSubmit", "Įrašyti"),
                "3 Veiklos tęstinumas Taip");

        [Fact]
        public void CustomerBusinessInformationIsListedAddedChangedAndDeleted() =>
            AddChangeDelete("CstBsnInfo", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Rinkos", "btnSubmit", "Įrašyti"),
                "2 Įmonės pobūdis Taip 3 Rinkos",
                "select Id from AuditData..CstBsnInfo where No = 3 and ParentId is null",
                Fields("ddlParentId", "", "txtNo", "3", "txtDescription", "Rinkos ir konkurentai", "cbMemorandum", "on", "btnSubmit", "Įrašyti"),
                "3 Rinkos ir konkurentai Taip");

        [Fact]
        public void RiskEvaluationsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("SgnDstEvaluations", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "", "txtNo", "4", "txtName", "", "txtHdrDescription", "", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtNo", "4", "txtName", "Apgaulės rizika", "txtHdrDescription", "Apgaulė", "txtDescription", "", "btnSubmit", "Įrašyti"),
                "3 Finansinių ataskaitų sritys 4 Apgaulės rizika Apgaulė",
                "select Id from AuditData..SgnDstEvaluations where No = 4 and ParentId is null",
                Fields("ddlParentId", "", "txtNo", "4", "txtName", "Apgaulės rizika", "txtHdrDescription", "Apgaulė", "txtDescription", "", "cbRskLvlEstimated", "on", "btnSubmit", "Įrašyti"),
                "4 Apgaulės rizika Apgaulė Taip");

        [Fact]
        public void RiskEvaluationQuestionsAreFilteredByEvaluationAddedChangedAndDeleted()
        {
            // The list is filtered to evaluation 3; a question from that evaluation shows up and
            // one from another evaluation must not.
            var browser = LoggedIn().Get("/DataManagement/SgnDstEvlItemsView.aspx")
                .Post(Fields("filter$ctl02$ddlFilter", "3", "filter$btnFilter", "Filtruoti"));
            Assert.Contains("1 Ar vadovybė demonstruoja sąžiningumą ir etines vertybes? Kontrolės aplinka", browser.PlainText);
            Assert.DoesNotContain("Ar buvo reikšmingų įsigijimų?", browser.PlainText);
            // The filtered browser is passed along, so the add, change and delete cycle runs in
            // the session that already has this filter.
            AddChangeDelete("SgnDstEvlItems", "Nenurodytas klausimas.",
                Fields("ddlSgnDstEvaluation", "3", "ddlParentId", "", "txtNo", "3", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlSgnDstEvaluation", "3", "ddlParentId", "", "txtNo", "3", "txtDescription", "Ar yra vidaus auditas?", "btnSubmit", "Įrašyti"),
                "2 Ar valdyba prižiūri vidaus kontrolę? Kontrolės aplinka 3 Ar yra vidaus auditas?",
                "select Id from AuditData..SgnDstEvlItems where Description like 'Ar yra vidaus%'",
                Fields("ddlSgnDstEvaluation", "3", "ddlParentId", "", "txtNo", "3", "txtDescription", "Ar veikia vidaus auditas?", "btnSubmit", "Įrašyti"),
                "3 Ar veikia vidaus auditas?", null, browser);
        }

        [Fact]
        public void QuestionnaireQuestionsAreFilteredByQuestionnaireAddedChangedAndDeleted()
        {
            // Filtering by questionnaire 4 hides the questions grouped under Kontrolės aplinka.
            var browser = LoggedIn().Get("/DataManagement/QuestionariesView.aspx")
                .Post(Fields("filter$ctl02$ddlFilter", "4", "filter$btnFilter", "Filtruoti"));
            Assert.Contains("1 Sutarties sąlygos", browser.PlainText);
            Assert.DoesNotContain("Kontrolės aplinka", browser.PlainText);
            AddChangeDelete("Questionaries", "Nenurodytas klausimas.",
                Fields("ddlQuestionariesDocuments", "4", "ddlParentId", "", "txtNo", "2", "txtDescription", "", "txtMtdReference", "TAS 210", "btnSubmit", "Įrašyti"),
                Fields("ddlQuestionariesDocuments", "4", "ddlParentId", "", "txtNo", "2", "txtDescription", "Ar sutartas atlygis?", "txtMtdReference", "TAS 210", "btnSubmit", "Įrašyti"),
                "1 Sutarties sąlygos 2 Ar sutartas atlygis? TAS 210",
                "select Id from AuditData..Questionaries where Question like 'Ar sutartas%'",
                Fields("ddlQuestionariesDocuments", "4", "ddlParentId", "", "txtNo", "2", "txtDescription", "Ar sutartas atlygis raštu?", "txtMtdReference", "TAS 210", "btnSubmit", "Įrašyti"),
                "2 Ar sutartas atlygis raštu? TAS 210", null, browser);

            // The questionnaire chosen on the form, not the list's filter (4), takes the new question.
            browser.Get("/DataManagement/QuestionariesEdit.aspx").Post(Fields("ddlQuestionariesDocuments", "5", "ddlParentId", "", "txtNo", "9", "txtDescription", "Ar yra filialų?", "txtMtdReference", "", "btnSubmit", "Įrašyti"));
            // DocumentId is compared as text, so the test does not depend on the column's numeric
            // type.
            Assert.Equal("5", server.GetDataCell("select DocumentId from AuditData..Questionaries where Question = 'Ar yra filialų?'").ToString());

            // A question listed under questionnaire 4 opens with its own group after the list (another tab) filters by 5.
            browser.Get("/DataManagement/QuestionariesView.aspx").Click(Regex.Match(browser.Html, "name=\"([^\"]*\\$ibPlus)\"").Groups[1].Value);
            // The \b after 2 makes "id=2" match while a longer id such as "id=23" does not,
            // because \b needs a non-word character after the 2.
            string edit = Regex.Match(browser.Html, "QuestionariesEdit\\.aspx\\?id=2\\b").Value;
            // Changing the list's filter to 5 before opening the saved link is what checks that
            // the edit page takes the question's group from the record, not from the filter.
            browser.Post(Fields("filter$ctl02$ddlFilter", "5", "filter$btnFilter", "Filtruoti")).Get("/DataManagement/" + edit);
            Assert.Matches("selected=\"selected\" value=\"1\"", browser.Html);
        }

        [Fact]
        public void QuestionnaireDocumentsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("QstDocuments", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "2", "txtNo", "6", "txtDescription", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "2", "txtNo", "6", "txtDescription", "Rizikos klausimynas", "btnSubmit", "Įrašyti"),
                "2.6 Rizikos klausimynas",
                "select Id from AuditData..Documents where Description = 'Rizikos klausimynas'",
                Fields("ddlParentId", "2", "txtNo", "6", "txtDescription", "Rizikos vertinimo klausimynas", "btnSubmit", "Įrašyti"),
                "2.6 Rizikos vertinimo klausimynas", null, null, "MngGnrQstDocuments");

        /// <summary>
        /// Code and number are set separately, so the new line XIV shows next to XIII with its type
        /// label Pelnas.
        /// </summary>
        [Fact]
        public void BalanceAndProfitLinesAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("BlnProfit", "Nenurodytas pavadinimas.",
                Fields("ddlParentId", "", "txtCode", "XIV", "txtNo", "14", "txtDescription", "", "ddlType", "2", "ddlCodeType", "1", "ddlSortType", "0", "ddlSgnLvlGroups", "", "btnSubmit", "Įrašyti"),
                Fields("ddlParentId", "", "txtCode", "XIV", "txtNo", "14", "txtDescription", "Pelno paskirstymas", "ddlType", "2", "ddlCodeType", "1", "ddlSortType", "0", "ddlSgnLvlGroups", "", "btnSubmit", "Įrašyti"),
                "XIII GRYNASIS PELNAS (NUOSTOLIAI) Pelnas XIV Pelno paskirstymas Pelnas",
                "select Id from AuditData..BlnProfit where Code = 'XIV'",
                Fields("ddlParentId", "", "txtCode", "XIV", "txtNo", "14", "txtDescription", "Pelno paskirstymas ir dividendai", "ddlType", "2", "ddlCodeType", "1", "ddlSortType", "0", "ddlSgnLvlGroups", "", "btnSubmit", "Įrašyti"),
                "XIV Pelno paskirstymas ir dividendai Pelnas");

        [Fact]
        public void TheProfitLinesOfTheAnalysesAreChosenInTheFileSettings()
        {
            var browser = LoggedIn().Get("/DataManagement/SetBlnProfit.aspx");
            Assert.Contains("Pardavimo sąnaudos IV - Veiklos sąnaudos", browser.PlainText);
            // The cell is changed from 18 to 19, which moves the selling costs entry from the IV
            // line to the V line when the page loads again.
            browser.UpdateValue("Settings", "SlsExpBlnProfitId", 1, 4, "19", oldValue: "18");
            Assert.Contains("Pardavimo sąnaudos V - Kitos veiklos rezultatai", browser.Get("/DataManagement/SetBlnProfit.aspx").PlainText);
        }

        /// <summary>
        /// Accounts.No is compared as the string '9' in the Id query.
        /// </summary>
        [Fact]
        public void AccountsAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("Accounts", "Nenurodytas kodas.",
                Fields("ddlParent", "", "txtCode", "", "txtNo", "9", "txtDescription", "Nebalansinės sąskaitos", "btnSubmit", "Įrašyti"),
                Fields("ddlParent", "", "txtCode", "9", "txtNo", "9", "txtDescription", "Nebalansinės sąskaitos", "btnSubmit", "Įrašyti"),
                "6 6 Sąnaudos 9 9 Nebalansinės sąskaitos",
                "select Id from AuditData..Accounts where No = '9'",
                Fields("ddlParent", "", "txtCode", "9", "txtNo", "9", "txtDescription", "Užbalansinės sąskaitos", "btnSubmit", "Įrašyti"),
                "9 9 Užbalansinės sąskaitos");

        [Fact]
        public void TheThemeWritesItsColoursAndFontSizesToTheSitesStyle()
        {
            // Besides the two font sizes, the loops below fill 6 parts times 3 channels, so 18
            // colour fields are posted.
            var fields = Fields("glbFontSize", "13px", "hdrFontSize", "15px", "btnSubmit", "Įrašyti");
            // Only the "dt" part gets 10, 20 and 30; all other channels are 255, so rgb(10, 20,
            // 30) in the stylesheet can only come from that part.
            foreach (var part in new[] { "bg", "dt", "dtb", "fc", "cr", "crfc" })
                foreach (var colour in new[] { "R", "G", "B" }) fields["ctl00$ContentPlaceHolder1$" + part + colour] = part == "dt" ? (colour == "R" ? "10" : colour == "G" ? "20" : "30") : "255";
            // The stylesheet is read before the theme is saved, so the finally block can write
            // back exactly what the site served at the start.
            var browser = LoggedIn().Get("/Style/Style.css");
            // The site files are located from the WEB_RUN environment variable, or from
            // /tmp/torbeto-web when it is not set; Style.css sits under its site/Style folder.
            string found = browser.Html, file = System.IO.Path.Combine(Environment.GetEnvironmentVariable("WEB_RUN") ?? "/tmp/torbeto-web", "site/Style/Style.css");
            try
            {
                Assert.Contains("Tam, kad įsigaliotų pakeitimai, atnaujinkite atidarytus langus.", browser.Get("/DataManagement/Themes.aspx").Post(fields).PlainText);
                var style = browser.Get("/Style/Style.css").Html;
                Assert.Contains("rgb(10, 20, 30)", style);
                Assert.Contains("13px", style);
            }
            finally { System.IO.File.WriteAllText(file, found); } // the site's style as the test found it
        }

        /// <summary>
        /// The entity name already starts with Mng, so both the edit and the view page names come
        /// from it without overrides, and the refused form leaves only the number empty.
        /// </summary>
        [Fact]
        public void AuditProceduresAreListedAddedChangedAndDeleted() =>
            AddChangeDelete("MngAdtProcedures", "Nenurodytas numeris.",
                Fields("ddlParent", "", "txtNo", "", "txtAdtProcedure", "Atsargų procedūros", "cbGroup", "on", "btnSubmit", "Įrašyti"),
                Fields("ddlParent", "", "txtNo", "3", "txtAdtProcedure", "Atsargų procedūros", "cbGroup", "on", "btnSubmit", "Įrašyti"),
                "2 Pinigų procedūros Pinigai 5.2.1 - Pinigai - audito programa 3 Atsargų procedūros",
                "select Id from AuditData..AdtProcedures where Description = 'Atsargų procedūros'",
                Fields("ddlParent", "", "txtNo", "3", "txtAdtProcedure", "Atsargų ir žaliavų procedūros", "cbGroup", "on", "btnSubmit", "Įrašyti"),
                "3 Atsargų ir žaliavų procedūros");
    }
}
