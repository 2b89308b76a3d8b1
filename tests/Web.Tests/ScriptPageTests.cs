using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The pages whose scripts do their work through CommonService's web methods, called as the scripts call them.</summary>
    public class ScriptPageTests
    {
        static readonly Server server = Build();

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
            string list = browser.Call("CommonService", "GetQstQuestionsList", "{documentId:4,parentIds:[1],expandAll:false}");
            Assert.Contains("\"Question\":\"Ar pasirašyta audito sutartis?\"", list);
            Assert.Contains("\"FllNo\":\"1.1\"", list);

            browser.Call("Update", "UpdateValue", "{tableId:'Questionaries',columnId:'Answer',rowId:2,type:0,value:'Taip',formatExpression:'{0}',oldValue:'',docCode:'1.4',writeNegative:'false',documentId:4}");
            string question = browser.Call("CommonService", "GetQstQuestion", "{id:2}");
            string edited = question.Substring(5, question.Length - 6).Replace("Ar pasirašyta audito sutartis?", "Ar pasirašyta ir galioja audito sutartis?");
            browser.Call("CommonService", "SaveQstQuestion", "{item:" + edited + "}");
            list = browser.Call("CommonService", "GetQstQuestionsList", "{documentId:4,parentIds:[1],expandAll:false}");
            Assert.Contains("\"Question\":\"Ar pasirašyta ir galioja audito sutartis?\",\"MtdReference\":\"TAS 210\",\"Answer\":\"Taip\"", list);
        }
    }
}
