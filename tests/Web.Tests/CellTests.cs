/*
 * Tests the audit site's working-paper cells end to end, mostly through Browser, which posts forms
 * and calls the pages' web methods as JSON, and in one test through a real Chromium running the
 * pages' own scripts. Every test logs in afresh as 'vadovas' and checks the stored result with
 * direct queries through the shared Server. All tests use the one AuditCells database that Build
 * creates, so rows a test inserts stay for the others. Tests that add their own rows find them
 * again by max(Id).
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>A working paper's cells and the web methods they call, as the browser calls them after login.</summary>
    public class CellTests
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every test. The single CshAudit
        /// row inserted in Build is the one the tests address as RowId 1.
        /// </summary>
        static readonly Server server = Build();

        static Server Build()
        {
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditCells");
            // Two users exist so a user-list cell has two choices to switch between, 'audra' and
            // 'vadovas'.
            server.Execute("execute AuditCells..spUserIns 'vadovas', 'Vida', 'Vadovė', 1\r\nexecute AuditCells..spUserIns 'audra', 'Audra', 'Tikra', 2\r\ninsert into AuditCells..CshAudit (Description) values (N'Kasa')");
            return server;
        }

        /// <summary>
        /// Logs in through the login form, so the cookie session belongs to Vida Vadovė, the name
        /// the change log and lists report.
        /// </summary>
        static Browser LoggedIn() => new Browser().LogIn("AuditCells", "vadovas", "vadovas");

        /// <summary>
        /// Always edits row 1 under document code 1.1 and leaves documentId null. The first test
        /// expects the log entry to carry DocumentId 1 anyway.
        /// </summary>
        static string Edit(Browser browser, string table, string column, int type, string value, string format, bool writeNegative = false) =>
            browser.UpdateValue(table, column, 1, type, value, format, docCode: "1.1", writeNegative: writeNegative);

        [Fact]
        public void EditingACellSavesTheValueAndLogsIt()
        {
            var browser = LoggedIn();
            // The text value is saved trimmed. The answer comes wrapped in the "d" field of the
            // JSON web method reply.
            Assert.Equal("{\"d\":\"Patikrinta\"}", Edit(browser, "Documents", "Comment", 0, " Patikrinta ", "{0}"));
            Assert.Equal("Patikrinta", server.GetDataCell("select Comment from AuditCells..Documents where Id = 1"));
            Assert.Equal(1, Convert.ToInt32(server.GetDataCell("select count(*) from AuditCells..Log where TableId = 'Documents' and ColumnId = 'Comment' and RowId = 1 and DocumentId = 1")));

            // With a comma decimal, "150,5" formats to "150,50" through {0:0.00}. Because
            // writeNegative is set, the database holds -150.5 while the shown value stays
            // positive.
            Assert.Equal("{\"d\":\"150,50\"}", Edit(browser, "CshAudit", "IncAmount", 1, "150,5", "{0:0.00}", true));
            Assert.Equal(-150.5m, server.GetDataCell("select IncAmount from AuditCells..CshAudit where Id = 1"));
            // A non-number in a number cell comes back empty and clears the column to NULL.
            Assert.Equal("{\"d\":\"\"}", Edit(browser, "CshAudit", "IncAmount", 1, "daug", "{0:0.00}"));
            Assert.Equal(DBNull.Value, server.GetDataCell("select IncAmount from AuditCells..CshAudit where Id = 1"));
        }

        [Fact]
        public void TheChangeLogListsEachSavedValueWithItsAuthor()
        {
            var browser = LoggedIn();
            Edit(browser, "CshAudit", "Notes", 0, "Pirma", "{0}");
            Edit(browser, "CshAudit", "Notes", 0, "Antra", "{0}");
            // Both saves must appear in the log; the first must also show its author's full name.
            var log = browser.Call("LogService", "getLog", "{tableId:'CshAudit',columnId:'Notes',rowId:1}");
            Assert.Contains("\"userName\":\"Vida Vadovė\",\"value\":\"Pirma\"", log);
            Assert.Contains("\"value\":\"Antra\"", log);
        }

        [Fact]
        public void ACommentIsAddedListedAndDeleted()
        {
            var browser = LoggedIn();
            Assert.Equal("{\"d\":1}", browser.Call("CommentService", "addComment", "{tableId:'CshAudit',columnId:'Description',rowId:1,comment:'Patikrinti',docCode:'1.1'}"));
            // A comment under the group code '1' is listed with a null documentId, while one under
            // '1.1' is listed with documentId 1.
            Assert.Equal("{\"d\":1}", browser.Call("CommentService", "addComment", "{tableId:'CshAudit',columnId:'Date',rowId:1,comment:'Grupei',docCode:'1'}"));
            var comments = browser.Call("CommentService", "getComments", "{tableId:'CshAudit',columnId:'Description',rowId:1}");
            Assert.Contains("\"comment\":\"Patikrinti\"", comments);
            Assert.Contains("\"documentId\":1,", comments);
            Assert.Contains("\"documentId\":null,", browser.Call("CommentService", "getComments", "{tableId:'CshAudit',columnId:'Date',rowId:1}"));

            string dateTime = Regex.Match(comments, "\"DateTime\":\"([^\"]*)\"").Groups[1].Value.Replace("\\u0027", "'");
            // The timestamp, together with table, column, row and document, picks the one comment
            // to delete.
            browser.Call("CommentService", "delComment", "{tableId:'CshAudit',columnId:'Description',rowId:1,dateTime:\"" + dateTime + "\",documentId:1}");
            Assert.Equal("{\"d\":[]}", browser.Call("CommentService", "getComments", "{tableId:'CshAudit',columnId:'Description',rowId:1}"));
        }

        [Fact]
        public void ConsolidationLinesAreAddedAndDeletedAndTheirCellsOpenForEditing()
        {
            // The contents page is expanded first so that the link to the consolidation page is
            // present to follow.
            var browser = LoggedIn().Contents().Follow("CnsData.aspx?CnsDtTypeId=2");
            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$newLine", "Nauja eilutė" } });
            // The new line is the highest Id of this type.
            int id = Convert.ToInt32(server.GetDataCell("select max(Id) from AuditCells..CnsDtLines where CnsDtTypeId = 2"));
            browser.Call("CommentService", "addComment", "{tableId:'CnsDtLines',columnId:'Note',rowId:" + id + ",comment:'Patikslinti',docCode:'4.9'}");
            // Reloads the page so its cells are drawn again with the comment just added.
            browser.Get(browser.Url);

            string key = browser.PageCellsKey;
            Assert.Equal("-Add-CnsData_cells", key); // the page's own path, without the session ID or the server's folders
            var cells = Regex.Matches(browser.Html, "<td[^>]*data-cell=\"(\\d+)\"[^>]*>");
            // Cells are matched in page order. The number in each data-cell attribute is the index
            // CellService expects.
            Assert.Equal(6, cells.Count); // the line's four and the document's comment and conclusion
            Assert.Contains("commentedCss", cells[3].Value);
            Assert.DoesNotContain("commentedCss", cells[2].Value);
            var attributes = browser.Call("CellService", "getCellAttributes", "{PageCellsKey:'" + key + "',index:" + cells[1].Groups[1].Value + "}");
            Assert.Contains("\"TableId\":\"CnsDtLines\",\"ColumnId\":\"NoTitle\",\"RowId\":" + id, attributes);

            // The grid's delete link calls __doPostBack with HTML-encoded quotes (&#39;). The
            // control name between them becomes the event target.
            string delete = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*grdCnsDtLines[^&]+)&#39;").Groups[1].Value;
            // Posting __EVENTTARGET with an empty argument does what clicking that link does.
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", delete }, { "__EVENTARGUMENT", "" } });
            Assert.Equal(0, Convert.ToInt32(server.GetDataCell("select count(*) from AuditCells..CnsDtLines where CnsDtTypeId = 2")));
            // Only the document's comment and conclusion cells remain once the line is gone.
            Assert.Equal(2, Regex.Matches(browser.Html, "data-cell=").Count);
        }

        [Fact]
        public void AListCellChoosesFromTheListItsDataNameNames()
        {
            server.Execute("insert into AuditCells..WrkAdtPlan (No, WrkDescription) values (1, N'Planuoti')");
            int id = Convert.ToInt32(server.GetDataCell("select max(Id) from AuditCells..WrkAdtPlan"));
            var browser = LoggedIn().Contents().Follow("WrkAdtPlan.aspx");
            // The trailing comma in the text keeps RowId 12 from also matching row 123.
            int index = browser.CellIndex("\"TableId\":\"WrkAdtPlan\",\"ColumnId\":\"ExcUserId\",\"RowId\":" + id + ",");
            string attributes = browser.Call("CellService", "getCellAttributes", "{PageCellsKey:'" + browser.PageCellsKey + "',index:" + index + "}");
            Assert.Contains("\"FieldType\":4", attributes);
            // DataName names the list that SelectService.getList returns the choices of.
            string list = Regex.Match(attributes, "\"DataName\":\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("{\"Text\":\"Vida Vadovė\",\"Value\":\"vadovas\"}", browser.Call("SelectService", "getList", "{tableName:'" + list + "'}"));

            browser.UpdateValue("WrkAdtPlan", "ExcUserId", id, 4, "vadovas", docCode: "1.3", documentId: 3);
            // PlainText joins the row's cells with single spaces, so number, description and
            // chosen user read as one phrase.
            Assert.Contains("1 Planuoti Vida Vadovė", browser.Get(browser.Url).PlainText);
        }

        [Fact]
        public void ACellsNextEditStartsFromAndComparesWithTheValueLastSaved()
        {
            // The row starts with 'vadovas', so the first edit must open showing that value.
            server.Execute("insert into AuditCells..WrkAdtPlan (No, WrkDescription, ExcUserId) values (2, N'Tikrinti', 'vadovas')");
            int id = Convert.ToInt32(server.GetDataCell("select max(Id) from AuditCells..WrkAdtPlan"));
            using (var chromium = new Chromium())
            {
                chromium.LogIn("AuditCells", "vadovas", "vadovas").Go("/Add/Content.aspx").Click("input[name$='ibPlus']").Click("a[href*='WrkAdtPlan.aspx']");
                // The async script walks the page's data-cell elements one at a time, asking the
                // page's own CellService proxy for each one's attributes. It answers with the
                // first cell matching the column and this row. The trailing space in the selector
                // lets an inner element be appended.
                Func<string, string> cellOf = column => "[data-cell='" + chromium.Run("var done = arguments[0], cells = document.querySelectorAll('[data-cell]'), i = 0; (function next() { var c = cells[i++]; " +
                    "Torbeto.Service.CellService.getCellAttributes($get('pageName').value, +c.getAttribute('data-cell'), function (a) { " +
                    "if (a.TableId == 'WrkAdtPlan' && a.ColumnId == '" + column + "' && a.RowId == " + id + ") done(c.getAttribute('data-cell')); else next(); }); })();", true) + "'] ";
                string cell = cellOf("ExcUserId");
                // Choosing 'audra' and then 'vadovas' checks that each edit opens on the value
                // saved by the one before.
                foreach (var user in new[] { "audra", "vadovas" })
                {
                    chromium.Click(cell).Find(cell + "select");
                    Assert.Equal(user == "audra" ? "vadovas" : "audra", chromium.Run("return document.querySelector(\"" + cell + "select\").value"));
                    // The select disappearing means the editor has closed after saving.
                    chromium.Click(cell + "option[value='" + user + "']").WaitFor("!document.querySelector(\"" + cell + "select\")");
                    Assert.Equal(user, server.GetDataCell("select ExcUserId from AuditCells..WrkAdtPlan where Id = " + id));
                }
                // A number cell: a non-number typed twice leaves it empty, as the database is; a number typed next is saved.
                string number = cellOf("No"), input = "document.querySelector(\"" + number + "input\")";
                foreach (var typed in new[] { "abc", "abc", "7" })
                {
                    chromium.Click(number).Find(number + "input");
                    // The input opens holding the saved value, so it is cleared before typing.
                    chromium.Run(input + ".value = ''");
                    chromium.Type(number + "input", typed + "\uE007").WaitFor("!" + input);
                    string kept = typed == "7" ? "7" : "";
                    // Coalescing NULL to an empty string lets a cleared column compare equal to
                    // "".
                    Assert.Equal(kept, server.GetDataCell("select coalesce(cast(No as varchar(10)), '') from AuditCells..WrkAdtPlan where Id = " + id));
                    // Trim drops the selector's trailing space, leaving the cell itself.
                    Assert.Equal(kept, chromium.Run("return document.querySelector(\"" + number.Trim() + "\").textContent.trim()"));
                }
            }
        }

        [Fact]
        public void ADocumentsCommentAndRemarksAreCellsOfItsWorkingPaper()
        {
            var browser = LoggedIn().Contents().Follow("AdtRslGeneralizations.aspx");
            foreach (var column in new[] { "Comment", "RsrRmrAdtReport" })
            {
                // Requires each cell to be on the page before it is saved.
                browser.CellIndex("\"TableId\":\"Documents\",\"ColumnId\":\"" + column + "\",\"RowId\":25,");
                browser.UpdateValue("Documents", column, 25, 0, "Peržiūrėti " + column, docCode: "5.1.2", documentId: 25);
            }
            Assert.Contains("Rezultatų apibendrinimas 0 Peržiūrėti Comment", browser.Contents().PlainText);
            Assert.Contains("5.1.2 - Ilgalaikis turtas - rezultatų apibendrinimas Auditoriaus išvadoje Išvados nėra Audito ataskaitoje Peržiūrėti RsrRmrAdtReport", browser.Follow("DocRsrRmrSummary.aspx").PlainText);
        }

        [Fact]
        public void ValuesAreFormattedByTheirType()
        {
            var browser = LoggedIn();
            // The number is rounded to two places, with a no-break space between thousands and a
            // decimal comma: 1234,567 becomes 1 234,57.
            Assert.Equal("{\"d\":\"1\u00a0234,57\"}", browser.Call("Format", "FormatValue", "{type:1,formatExpression:'{0:#,##0.00}',value:'1234,567'}"));
            Assert.Equal("{\"d\":\"\"}", browser.Call("Format", "FormatValue", "{type:1,formatExpression:'{0:0.00}',value:'daug'}"));
            Assert.Equal("{\"d\":\"12,50 %\"}", browser.Call("Format", "FormatValue", "{type:3,formatExpression:'{0}',value:'12,5%'}"));
            // For a date the format expression does not apply; the value comes back as
            // year-month-day.
            Assert.Equal("{\"d\":\"2026-03-05\"}", browser.Call("Format", "FormatValue", "{type:2,formatExpression:'{0:yyyy}',value:'2026-03-05'}"));
            // The result is trimmed of the spaces in both the value and the format.
            Assert.Equal("{\"d\":\"x\"}", browser.Call("Format", "FormatValue", "{type:0,formatExpression:'{0} ',value:' x '}"));
        }

        [Fact]
        public void TheHeaderNamesTheFileAndShowsDemoWithoutALicence()
        {
            // The header web method is reached with a plain GET in the logged-in session.
            var header = LoggedIn().Get("/Services/HeaderService.asmx/GetHeader").Html;
            Assert.Contains("\"AuditFileName\":\"AuditCells\"", header);
            Assert.Contains("\"AuditCompany\":\"DEMO\"", header);
        }
    }
}
