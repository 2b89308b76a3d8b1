/*
 * Tests the CommonService and Update web methods against their own audit file database, created
 * once for the class with one user and no import. Each test logs in through a fresh Browser and
 * posts JSON to the methods as the pages' scripts do. It writes cells through UpdateValue and
 * matches fragments of the serialised rows the methods return. The tests share the database, and
 * none of them puts back what it writes.
 */
using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The pages whose scripts do their work through CommonService's web methods, called as the scripts call them.</summary>
    public class ScriptPageTests
    {
        /// <summary>
        /// The initialiser runs on the class's first use, so every test works on this one database.
        /// </summary>
        static readonly Server server = Build();

        /// <summary>
        /// Creates the file and the user LoggedIn signs in as. Nothing is imported, so balances
        /// come only from what the tests set.
        /// </summary>
        static Server Build()
        {
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditScripts");
            server.Execute("execute AuditScripts..spUserIns 'vadovas', 'Vida', 'Vadovė', 1");
            return server;
        }

        static Browser LoggedIn() => new Browser().LogIn("AuditScripts", "vadovas", "vadovas");

        [Fact]
        public void AQuestionnairesQuestionsAreListedAndAnAnswerIsSaved()
        {
            var browser = LoggedIn();
            // This lists only the rows under parent 1, without expanding further.
            string list = browser.Call("CommonService", "GetQstQuestionsList", "{documentId:4,parentIds:[1],expandAll:false}");
            Assert.Contains("\"Question\":\"Ar pasirašyta audito sutartis?\"", list);
            Assert.Contains("\"FllNo\":\"1.1\"", list);

            // The answer of question row 2 is saved as a cell of document 4, with its code.
            browser.UpdateValue("Questionaries", "Answer", 2, 0, "Taip", docCode: "1.4", documentId: 4);
            string question = browser.Call("CommonService", "GetQstQuestion", "{id:2}");
            // Results come wrapped as {"d": …}. Substring(5, Length - 6) drops that five-character
            // opening and the closing brace, which leaves the question object. The object is
            // edited and sent back as item.
            string edited = question.Substring(5, question.Length - 6).Replace("Ar pasirašyta audito sutartis?", "Ar pasirašyta ir galioja audito sutartis?");
            browser.Call("CommonService", "SaveQstQuestion", "{item:" + edited + "}");
            list = browser.Call("CommonService", "GetQstQuestionsList", "{documentId:4,parentIds:[1],expandAll:false}");
            // The edited text is listed with the earlier answer still in place.
            Assert.Contains("\"Question\":\"Ar pasirašyta ir galioja audito sutartis?\",\"MtdReference\":\"TAS 210\",\"Answer\":\"Taip\"", list);
        }

        [Fact]
        public void TheSignificanceLevelGroupsAreFilledFromTheReportAndTheirLevelSetsTheirAmount()
        {
            // The report test sets the same 500, so either order of the two gives the same
            // balance. Prefilling turns it into -500 for group 1.
            server.Execute("update AuditScripts..Accounts set IntBalance = 500 where Id = 4");
            var browser = LoggedIn();
            browser.Call("CommonService", "PrefillSgnLvlGroupsEstablishment", "{}");
            Assert.Equal("-500.00", server.GetDataCell("select IntAmount from AuditScripts..SgnLvlGroups where Id = 1").ToString());
            string groups = browser.Call("CommonService", "GetSgnLvlGroupsEstablishmentList", "{parentIds:[],expandAll:true}");
            Assert.Contains("\"Description\":\"Turtas\",\"MinRate\":1.0000,\"MaxRate\":3.0000,\"RtIncrement\":0.2500,\"IntAmount\":-500.00", groups);

            // A rate of 2, saved as type 3, shows as 200,00 % and doubles the amount: -500 × 2 =
            // -1000.
            browser.UpdateValue("SgnLvlGroups", "IntSgnLvlRate", 1, 3, "2");
            groups = browser.Call("CommonService", "GetSgnLvlGroupsEstablishmentList", "{parentIds:[],expandAll:true}");
            Assert.Contains("\"IntAmount\":-500.00,\"IntSgnLvlRateText\":\"200,00 %\",\"IntSgnLvlAmount\":-1000.000000", groups);
        }

        [Fact]
        public void TheBalanceAndProfitReportTotalsEachPart()
        {
            server.Execute("update AuditScripts..Accounts set IntBalance = 500 where Id = 4");
            string report = LoggedIn().Call("CommonService", "GetBlnProfitReport", "{parentIds:[],expandAll:true}");
            Assert.Contains("\"Name\":\"TRUMPALAIKIS TURTAS\"", report);
            // The asset total carries the -500 set above.
            Assert.Contains("\"Name\":\"Turtas iš viso:\",\"Accumulative\":false,\"WebFrmFlName\":null,\"WebFrmDescription\":null,\"RmnAftClnCrrAdtTime\":-500", report);
        }

        [Fact]
        public void TheRiskEvaluationsAreListedWithTheConclusionsWrittenToThem()
        {
            var browser = LoggedIn();
            // A conclusion is written into evaluation row 3, and the list then shows it among the
            // named evaluations.
            browser.UpdateValue("SgnDstEvaluations", "InbConclusion", 3, 0, "Rizika vidutinė");
            string evaluations = browser.Call("CommonService", "GetSgnDstEvaluationsList", "{parentIds:[],expandAll:true}");
            Assert.Contains("\"Name\":\"Bendras rizikos vertinimas\"", evaluations);
            Assert.Contains("\"Name\":\"Kontrolės aplinka\",\"HdrDescription\":null,", evaluations);
            Assert.Contains("\"InbConclusion\":\"Rizika vidutinė\"", evaluations);
        }

        [Fact]
        public void TheClassificationsUsersAndTheUsersDocumentsAreListed()
        {
            var browser = LoggedIn();
            Assert.Contains("{\"Id\":1,\"Name\":\"S2\",\"Description\":\"Vidaus kontroles sistemos vertinimas\"}", browser.Call("CommonService", "GetClassifications", "{code:1}"));
            // The ] right after the object means the list holds only the user Build added, flagged
            // as current.
            Assert.StartsWith("[{\"Login\":\"vadovas\",\"RoleDescription\":\"Partneris\",\"UserFllName\":\"Vida Vadovė\",\"IsCurrentUser\":true}]", browser.Call("CommonService", "GetUsersInfo", "{}"));
            Assert.Contains("\"Description\":\"Vidinis audito planas\",\"Url\":\"IntAdtPlan.aspx", browser.Call("CommonService", "GetUserDocumentsInfo", "{}"));
        }

        [Fact]
        public void TheFilesSettingsAreSavedAndReadBack()
        {
            var browser = LoggedIn();
            browser.Call("CommonService", "SaveFileSettings", "{item:{Id:1,FileName:'AuditScripts',AuditCompanyCode:'123',AuditCompany:'UAB Auditas',AuditYear:2026,MainTask:'Metinis auditas',FileNumber:'B-1',FileStatus:1,LicenceNo:null}}");
            // StartsWith is used because the returned object has more fields after LicenceNo.
            Assert.StartsWith("{\"Id\":1,\"FileName\":\"AuditScripts\",\"AuditCompanyCode\":\"123\",\"AuditCompany\":\"UAB Auditas\",\"AuditYear\":2026,\"MainTask\":\"Metinis auditas\",\"FileNumber\":\"B-1\",\"FileStatus\":1,\"LicenceNo\":null",
                browser.Call("CommonService", "GetFileSettings", "{}"));
        }

        /// <summary>
        /// Evaluation 2.1 comes back with a maximum risk of 0.05 and a factor of 3.
        /// </summary>
        [Fact]
        public void TheRiskCalculationGivesEachEvaluationsMaximumRiskAndFactor() =>
            Assert.Contains("\"FllNo\":\"2.1\",\"Group\":false,\"Name\":\"Kontrolės aplinka\",\"MaxRiskPrc\":0.05,\"MaxRiskRFactor\":3",
                LoggedIn().Call("CommonService", "GetTtlSgnDstEvaluationsList", "{parentIds:[],expandAll:true}"));

        [Fact]
        public void ARiskEvaluationQuestionsCommentIsWrittenAndListed()
        {
            var browser = LoggedIn();
            // A comment is written on question row 1 and read back with that question's text.
            browser.UpdateValue("SgnDstEvlItems", "Comment", 1, 0, "Etikos kodeksas patvirtintas");
            Assert.Contains("\"Description\":\"Ar vadovybė demonstruoja sąžiningumą ir etines vertybes?\",\"Comment\":\"Etikos kodeksas patvirtintas\"",
                browser.Call("CommonService", "GetSgnDstEvaluationsQuestions", "{parentIds:[],expandAll:true,sgnDstEvaluationId:null}"));
        }

        [Fact]
        public void TheRiskEvaluationQuestionsAreListedUnderTheirEvaluations()
        {
            string questions = LoggedIn().Call("CommonService", "GetSgnDstEvaluationsQuestions", "{parentIds:[],expandAll:true,sgnDstEvaluationId:null}");
            // Group rows such as 2.1 are listed together with their child questions such as 2.1.1.
            Assert.Contains("\"FllNo\":\"2.1\",\"No\":1,\"Group\":true,\"Description\":\"Kontrolės aplinka\"", questions);
            Assert.Contains("\"FllNo\":\"2.1.1\"", questions);
        }

        [Fact]
        public void TheCustomersInformationIsAQuestionnaireWhoseAnswersAndCommentsAreCells()
        {
            var browser = LoggedIn().Contents().Follow("CstBsnInfo.aspx");
            // The document id comes from the address the contents link leads to, and the assertion
            // expects it to be 5.
            string documentId = System.Text.RegularExpressions.Regex.Match(browser.Url, "DocumentId=(\\d+)").Groups[1].Value;
            string list = "{documentId:" + documentId + ",parentIds:[],expandAll:true}";
            Assert.Contains("\"DocumentId\":5,\"No\":1,\"Question\":\"Ar įmonės veiklai taikomi specialūs reikalavimai?\"", browser.Call("CommonService", "GetQstQuestionsList", list));

            // Each column of row 8 gets its own name plus " 8", so the list shows which value
            // landed in which column.
            foreach (var column in new[] { "Answer", "Comment" })
                browser.UpdateValue("Questionaries", column, 8, 0, column + " 8", documentId: documentId);
            Assert.Contains("\"Answer\":\"Answer 8\",\"Comment\":\"Comment 8\"", browser.Call("CommonService", "GetQstQuestionsList", list));
        }
    }
}
