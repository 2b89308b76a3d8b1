/*
 * Checks the account, balance and profit pages of one audit file database that is built once,
 * filled by importing a CSV of balances and monthly turnovers, and then shared by every test in
 * the class. Each test logs in through a fresh Browser, walks from the contents page to a page,
 * and compares its plain text or a database cell with figures that follow from the CSV. Some tests
 * then save a cell through the Update web method and read the recalculated related cells from
 * CellService. Because the data is shared and test order is not fixed, two tests put back what
 * they change.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Optimum.Library;
using Xunit;

namespace Torbeto.Tests
{
    /// <summary>The pages of accounts, balance and profit, over accounts and turnovers imported from a CSV file.</summary>
    public class AccountPageTests
    {
        /// <summary>
        /// Each row is account number; label; debit balance; credit balance; then the debit and
        /// credit of month 1 and month 2. Credits are stored negative. So 271 opens at 500, has
        /// 300/100 in month 1 and 50/20 in month 2, and ends at 500 + 350 - 120 = 730. Account 448
        /// opens at a credit of 400, and 500 and 600 carry the sales (900, 800) and costs (600,
        /// 500) the profit pages use.
        /// </summary>
        const string Csv = "12;K0;900\r\n271;K1;500;;300;100;50;20\r\n448;K2;;400;;200\r\n500;K3;;;;900;;800\r\n600;K4;;;600;;500\r\n";
        /// <summary>
        /// The attach post reads the uploaded file into rows on the page, and only the later import
        /// post writes them.
        /// </summary>
        const string Upload = "ctl00$ContentPlaceHolder1$fuCrrAndCllImport";
        /// <summary>
        /// The initialiser runs on the class's first use, so the import happens once and all tests
        /// read and change the same database.
        /// </summary>
        static readonly Server server = Build();

        /// <summary>
        /// Creates the database and adds the user LoggedIn signs in as. It then imports as a user
        /// does: it uploads with the attach button and posts the import button on the page the
        /// upload returned, so that page's hidden state goes with the import.
        /// </summary>
        static Server Build()
        {
            var server = AuditFile.Connected();
            AuditFile.Create(server, "AuditAccounts");
            server.Execute("execute AuditAccounts..spUserIns 'vadovas', 'Vida', 'Vadovė', 1");
            LoggedIn().Contents().Follow("CrrListAndCollations.aspx").Follow("CrrListAndCollationsImport.aspx")
                .Upload(Upload, "apyvartos.csv", Csv, new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnAttach", "Nuskaityti" } })
                .Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnImport", "Importuoti" } });
            return server;
        }

        /// <summary>
        /// A new Browser has its own cookie container, so each call opens a separate session.
        /// </summary>
        static Browser LoggedIn() => new Browser().LogIn("AuditAccounts", "vadovas", "vadovas");

        /// <summary>A field's page from the contents, with an account chosen in the master's tree.</summary>
        static Browser WithAccount(string link, string account)
        {
            var browser = LoggedIn().Contents().Follow(link);
            // Takes the control name from the tree link whose text is the account caption. The
            // page writes the quotes in that link as &#39;. Posting the name as __EVENTTARGET is
            // what a click on the link sends.
            string target = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + account + "<").Groups[1].Value;
            return browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", target }, { "__EVENTARGUMENT", "" } });
        }

        /// <summary>
        /// Account 271 has Id 4. Its month 2 credit of 20 is stored as -20, and 448's credit
        /// balance of 400 as -400.
        /// </summary>
        [Fact]
        public void TheImportWritesBalancesAndTurnoversAndMarksWhatItCannotWrite()
        {
            Assert.Equal("500.00", server.GetDataCell("select IntBalance from AuditAccounts..Accounts where No = '271'").ToString());
            Assert.Equal("-400.00", server.GetDataCell("select IntBalance from AuditAccounts..Accounts where No = '448'").ToString());
            Assert.Equal("-20.00", server.GetDataCell("select Credit from AuditAccounts..AccMonthTrnDC where AccountId = 4 and MonthId = 2").ToString());

            // The second file's rows cannot be written: one for 271, one with a non-numeric amount
            // and an account number missing from the audit file. Each row gets its own title mark,
            // and importing afterwards leaves 271's balance and month 1 debit as they were.
            var browser = LoggedIn().Contents().Follow("CrrListAndCollations.aspx").Follow("CrrListAndCollationsImport.aspx")
                .Upload(Upload, "apyvartos.csv", "271;K1;10;;abc\r\n9999;K9;1\r\n", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnAttach", "Nuskaityti" } });
            Assert.Contains("title='Byloje suma jau įrašyta.", browser.Html);
            Assert.Contains("title='Nurodyta suma nėra skaičius.'", browser.Html);
            Assert.Contains("title='Nurodyto TORBETO saskaitos numerio byloje nėra.'", browser.Html);

            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$btnImport", "Importuoti" } });
            Assert.Equal("500.00", server.GetDataCell("select IntBalance from AuditAccounts..Accounts where No = '271'").ToString());
            Assert.Equal("300.00", server.GetDataCell("select Debit from AuditAccounts..AccMonthTrnDC where AccountId = 4 and MonthId = 1").ToString());
        }

        [Fact]
        public void TheTurnoverCommentsCleanupClearsTheCommentsAndKeepsTheTurnovers()
        {
            // The comment is set directly so the cleanup has something to clear. The button's
            // generated name is read from the page.
            server.Execute("update AuditAccounts..Accounts set TrnComment = 'Patikrinta' where No = '271'");
            var browser = LoggedIn().Get("/DataManagement/AccountsView.aspx");
            string button = Regex.Match(browser.Html, "name=\"([^\"]+)\" value=\"Panaikinti apyvartų komentarus\"").Groups[1].Value;
            Assert.Contains("Sąskaitų apyvartu komentarai panaikinti.", browser.Post(new Dictionary<string, string> { { button, "Panaikinti apyvartų komentarus" } }).PlainText);
            Assert.Equal(System.DBNull.Value, server.GetDataCell("select TrnComment from AuditAccounts..Accounts where No = '271'"));
            // The turnovers survive the cleanup: 500 opening, 350 debit, 120 credit, 730 closing.
            Assert.Contains("271 Pinigai banke 500,00 350,00 120,00 730,00", LoggedIn().Contents().Follow("CrrListAndCollations.aspx").PlainText);
        }

        [Fact]
        public void TheAccountsListShowsEachAccountsBalancesAndFiltersByBalanceLine()
        {
            var browser = LoggedIn().Contents().Follow("CrrListAndCollations.aspx");
            Assert.Contains("271 Pinigai banke 500,00 350,00 120,00 730,00 0,00 0,00 730,00 0,00 730,00", browser.PlainText);

            // A blank choice (-1) is no filter: the accounts list stays blank, the line is Pinigai (B.III).
            const string lists = "ctl00$ContentPlaceHolder1$filter$ctl02$";
            var fields = new Dictionary<string, string> { { lists + "ddlAccounts", "-1" }, { lists + "ddlBlnProfits", "7" }, { "ctl00$ContentPlaceHolder1$filter$btnFilter", "Filtruoti" } };
            Assert.Contains("271 Pinigai banke 500,00", browser.Post(fields).PlainText);
            // Post replaced the browser's Html, so this reads the filtered page, where account 12,
            // on another line, is absent.
            Assert.DoesNotContain("12 Materialusis turtas 900,00", browser.PlainText);

            // Clearing posts the same fields with the clear button in place of the filter button.
            // Both lists come back on -1, which gives two selected blank options.
            fields.Remove("ctl00$ContentPlaceHolder1$filter$btnFilter");
            fields["ctl00$ContentPlaceHolder1$filter$btnFilterClear"] = "Išvalyti";
            Assert.Equal(2, Regex.Matches(browser.Post(fields).Html, "<option selected=\"selected\" value=\"-1\">").Count);
        }

        [Fact]
        public void TheDownloadWritesEachAccountsBalanceAndMonths()
        {
            var browser = LoggedIn().Contents().Follow("CrrListAndCollations.aspx").Follow("Download.aspx");
            // The line holds number, an empty field, name, debit and credit balance, then the
            // month debits and credits. Credits show positive here although they are stored
            // negative.
            Assert.Contains("\r\n271;;Pinigai banke;500,00;0;300,00;100,00;50,00;20,00;0,00;", browser.Html);
        }

        [Fact]
        public void TheProfitAnalysisShowsEachMonthsSalesCostAndMargin()
        {
            var text = LoggedIn().Contents().Follow("CmnProfitAnalysis.aspx").PlainText;
            // Month 1 gives 900 - 600 = 300, which is 300/900 = 33,33 %. Month 2 gives 800 - 500 =
            // 300, or 37,50 %. The year gives 600 of 1700 = 35,29 %.
            Assert.Contains("Sausis 900,00 600,00 300,00 33,33 %", text);
            Assert.Contains("Vasaris 800,00 500,00 300,00 37,50 %", text);
            Assert.Contains("600,00 35,29 %", text);
        }

        [Fact]
        public void TheBalanceAnalysisComparesTheYearWithTheLastAndRefreshesAChangedLine()
        {
            server.Execute("update AuditAccounts..BlnProfit set SumBfr1 = 500 where Id = 7");
            var browser = LoggedIn().Contents().Follow("BlnPrfAnalysis.aspx");
            Assert.Contains("B.III Pinigai ir pinigų ekvivalentai 500,00 730,00 44,79 % 230,00 46,00 %", browser.PlainText);
            Assert.Contains("Turtas 500,00 1 630,00 100,00 % 1 130,00 226,00 %", browser.PlainText);

            // CellIndex asks CellService for each cell's attributes in turn until one names this
            // table, column and row. After 600 is saved, the change becomes 730 - 600 = 130.
            int index = browser.CellIndex("\"TableId\":\"BlnProfit\",\"ColumnId\":\"SumBfr1\",\"RowId\":7,");
            browser.UpdateValue("BlnProfit", "SumBfr1", 7, 1, "600", format: "{0:#,##0.00}", oldValue: "500");
            var values = browser.RelatedValues(index);
            Assert.Contains("\"Value\":\"130,00\"", values);
        }

        [Fact]
        public void TheOpeningBalancesAreCheckedAgainstLastYearsStatementsPerLine()
        {
            server.Execute("update AuditAccounts..BlnProfit set LstYrFnnDtSum = 450 where Id = 7");
            var browser = LoggedIn().Contents().Follow("BlnOpening.aspx");
            // Section B compares last year's statement of 450 with 271's opening 500, a difference
            // of -50. The asset total compares 450 with 900 + 500 = 1400.
            Assert.Contains("B TRUMPALAIKIS TURTAS 450,00 500,00 -50,00 Turtas 450,00 1 400,00 -950,00", browser.PlainText);

            // The second expander opens section B so that line B.III appears.
            var expanders = Regex.Matches(browser.Html, "name=\"([^\"]*\\$imageButton)\"");
            browser.Click(expanders[1].Groups[1].Value);
            Assert.Contains("B.III Pinigai ir pinigų ekvivalentai 450,00 500,00 -50,00", browser.PlainText);

            int index = browser.CellIndex("\"TableId\":\"BlnProfit\",\"ColumnId\":\"LstYrFnnDtSum\",\"RowId\":7,");
            // Setting the statement to 500 brings the difference to 0 and the statement sum to
            // 500.
            browser.UpdateValue("BlnProfit", "LstYrFnnDtSum", 7, 1, "500", format: "{0:#,##0.00}", oldValue: "450");
            var values = browser.RelatedValues(index);
            Assert.Contains("\"Value\":\"0,00\"", values);
            Assert.Contains("\"Value\":\"500,00\"", values);
        }

        [Fact]
        public void TheSocialInsuranceTurnoversAreComparedMonthByMonthAndRecalculatedOnAChange()
        {
            server.Execute("update AuditAccounts..SclScrTurnovers set Credit = -200 where MonthId = 1");
            var browser = LoggedIn().Contents().Follow("SclScrTurnovers.aspx");
            Assert.Contains("Sausis 200,00 200,00 0,00 0,00 0,00 0,00 600,00 200,00 400,00", browser.PlainText);

            // Row ids come from the database because the import created the rows.
            int id = System.Convert.ToInt32(server.GetDataCell("select Id from AuditAccounts..SclScrTurnovers where MonthId = 2"));
            int index = browser.CellIndex("\"TableId\":\"SclScrTurnovers\",\"ColumnId\":\"Credit\",\"RowId\":" + id + ",");
            // writeNegative stores the typed 50 as -50, the sign credits keep here. The related
            // cells then show 250, which is month 1's 200 and the new 50.
            browser.UpdateValue("SclScrTurnovers", "Credit", id, 1, "50", format: "{0:#,##0.00}", writeNegative: true);
            Assert.Equal("-50.00", server.GetDataCell("select Credit from AuditAccounts..SclScrTurnovers where Id = " + id).ToString());
            Assert.Contains("\"Value\":\"250,00\"", browser.RelatedValues(index));
        }

        [Fact]
        public void TheFieldSummaryTotalsItsLinesAccountsAndNamesTheAccountsLeftOut()
        {
            var text = LoggedIn().Contents().Follow("FldAudit.aspx?AdtFieldId=2").PlainText;
            Assert.Contains("B.III - Pinigai ir pinigų ekvivalentai", text);
            // Account 272 has no turnovers yet is listed with zeros under its line.
            Assert.Contains("272 Kasa 0,00 0,00 0,00 0,00 0,00 %", text);
            Assert.Contains("271 Pinigai banke 730,00 730,00 0,00 0,00 0,00 %", text);
            Assert.Contains("Iš viso (D) 730,00 (D) 730,00 0,00 0,00 0,00 %", text);
            text = LoggedIn().Contents().Follow("FldAudit.aspx?AdtFieldId=1").PlainText;
            Assert.Contains("A.II - Materialusis turtas", text);
            Assert.Contains("12 Materialusis turtas 900,00 900,00 0,00 0,00 0,00 %", text);

            server.Execute("update AuditAccounts..BlnProfit set AdtPrgSmrGroup = 0 where Id = 3");
            text = LoggedIn().Contents().Follow("FldAudit.aspx?AdtFieldId=1").PlainText;
            server.Execute("update AuditAccounts..BlnProfit set AdtPrgSmrGroup = 1 where Id = 3");
            Assert.Contains("Klaida: Į suvestinę nepatenka šios audito srities sąskaitos: 12.", text);
        }

        [Fact]
        public void TheProfitBeforeTaxIsPrefilledFromTheImportedSalesAndCosts()
        {
            // Group 3 gets the sales 900 + 800 = 1700. Group 4 gets 1700 less the costs 600 + 500,
            // which is 600.
            LoggedIn().Contents().Follow("SgnLvlEstablishments.aspx").Call("CommonService", "PrefillSgnLvlGroupsEstablishment", "{}");
            Assert.Equal("1700.00", server.GetDataCell("select IntAmount from AuditAccounts..SgnLvlGroups where Id = 3").ToString());
            Assert.Equal("600.00", server.GetDataCell("select IntAmount from AuditAccounts..SgnLvlGroups where Id = 4").ToString());
        }

        [Fact]
        public void TheIncomeAndExpenseAnalysisSharesEachMonthsCostsOutOfSales()
        {
            var text = LoggedIn().Contents().Follow("IncExpAnalysis.aspx").PlainText;
            // Cost shares show in whole percents: 600/900 = 66,67 % appears as 67,00 % and 500/800
            // = 62,5 % as 63,00 %. Results keep two decimals.
            Assert.Contains("II - Pardavimo savikaina 600 Parduotų prekių savikaina 600,00 67,00 % 500,00 63,00 %", text);
            Assert.Contains("Pardavimo rezultatas 300,00 33,33 % 300,00 37,50 %", text);
            Assert.Contains("Veiklos pelnas (nuostoliai) 300,00 33,33 % 300,00 37,50 %", text);
        }

        [Fact]
        public void TheTurnoversOfAnAccountChosenInTheTreeShowItsMonthsAndRefreshTheTotalsOnAChange()
        {
            var browser = WithAccount("Turnovers.aspx?AdtFieldId=2", "271 - Pinigai banke");
            // The chosen node leads to a page address for account Id 4, which is 271.
            Assert.Contains("accountId=4", browser.Url);
            Assert.Contains("271 - Pinigai banke Debetas Kreditas Likutis metų pradžioje 500,00 Sausis 300,00 100,00 Vasaris 50,00 20,00", browser.PlainText);
            Assert.Contains("Apyvartos 350,00 120,00 Likutis paskutinei metų dienai 730,00", browser.PlainText);

            int id = System.Convert.ToInt32(server.GetDataCell("select Id from AuditAccounts..AccMonthTrnDC where AccountId = 4 and MonthId = 3"));
            int index = browser.CellIndex("\"TableId\":\"AccMonthTrnDC\",\"ColumnId\":\"Debit\",\"RowId\":" + id + ",");
            // A month 3 debit of 10 raises the year's debits from 350 to 360. The row is reset to
            // 0 directly afterwards because other tests read 350.
            browser.UpdateValue("AccMonthTrnDC", "Debit", id, 1, "10", format: "{0:#,##0.00}", oldValue: "0", docCode: "5.2.4");
            Assert.Contains("\"Value\":\"360,00\"", browser.RelatedValues(index));
            server.Execute("update AuditAccounts..AccMonthTrnDC set Debit = 0 where Id = " + id);
        }

        [Fact]
        public void AnalyticalDataLinesAreAddedSummedPerGroupAndDeleted()
        {
            var browser = WithAccount("AnalyticalData.aspx", "12 - Materialusis turtas");
            // The address is kept so the page can be reloaded after the web method calls, which
            // change the database but not the browser's Html.
            string page = browser.Url;
            Assert.Contains("12 - Materialusis turtas Inventorizacijos duomenys", browser.PlainText);
            browser.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$rptAccAnlDataGroups$ctl00$btnAccAnlDataInsert", "Nauja eilutė" } });
            // The insert button added one line to the first group. AccountId 2 is account 12.
            int id = System.Convert.ToInt32(server.GetDataCell("select Id from AuditAccounts..AccAnlData where AccountId = 2 and AccAnlDtGroupId = 1"));

            browser.UpdateValue("AccAnlData", "SumRegistered", id, 1, "100", format: "{0:#,##0.00}", docCode: "5.1.5");
            browser.UpdateValue("AccAnlData", "SumByDocs", id, 1, "80", format: "{0:#,##0.00}", docCode: "5.1.5");
            var text = browser.Get(page).PlainText;
            // This is the only line, so the group total repeats its 100 registered, 80 by
            // documents and 20 difference.
            Assert.Contains("100,00 80,00 20,00", text);
            Assert.Contains("Iš viso 100,00 80,00 20,00", text);

            string delete = Regex.Match(browser.Html, "name=\"([^\"]*\\$imgBtnDelete)\"").Groups[1].Value;
            browser.Click(delete);
            // The delete click leaves the table empty, which holds only while no other test adds
            // analytical data.
            Assert.Equal(0, System.Convert.ToInt32(server.GetDataCell("select count(*) from AuditAccounts..AccAnlData")));
            Assert.DoesNotContain("100,00 80,00 20,00", browser.PlainText);
        }

        [Fact]
        public void TheSelectionCalculatorThatUnityInjectsSizesTheAccountsSelection()
        {
            // Account 12's page shows its total of 900 and the 500 set here. Account 1, chosen
            // from the same tree, shows no total.
            server.Execute("update AuditAccounts..Accounts set IndChcPositions = 500 where Id = 2");
            var text = WithAccount("SlcCalculations.aspx", "12 - Materialusis turtas").PlainText;
            Assert.Contains("12 - Materialusis turtas Rizikos faktorius Nevertinama Toleruojama klaida 0,00 Visuma 900,00 Individualiai tikrinamos pozicijos 500,00 Patikrinta vienetų 0 Atrankos dydis -", text);

            text = WithAccount("SlcCalculations.aspx", "1 - Ilgalaikis turtas").PlainText;
            Assert.DoesNotContain("Visuma", text);
        }
    }
}
