/*
 * Builds an income and expense analysis page from account turnover and balance data. On the first
 * request Page_Load reads monthly totals and two year-end balances for two profit lines named in
 * Settings, collects them per account in Activities groups, derives EBIT and a normal-activity
 * result from a sales row, and turns every figure into a share of a sales base before binding
 * RptVI and RptVII. A separate main repeater takes its line list from SQLMain through
 * dtSrcBlnProfit, and its item and footer handlers set per-line and per-account SQL on nested data
 * sources and fill footer labels from one-row queries. EBIT and NormalActivityProfitLoss keep
 * references to the objects passed to Set, so the order of ApplySign, Set, Calculate and
 * CalculatePercent in Page_Load decides which signs each result sees. All SQL is built as text,
 * with Settings column names and ids spliced in by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;

public partial class IncExpAnalysis : AddPage
{
    #region Properties

    protected Account _Account;
    protected int j;
    /// <summary>
    /// Group for the accounts under the profit line chosen by the Settings column
    /// OthActBlnProfitId. Page_Load fills it, flips its signs before EBIT reads it, turns its
    /// values into sales shares and binds its Accounts list to RptVI.
    /// </summary>
    protected Activities _OtherActivities = new Activities();
    /// <summary>
    /// Sum of the sales row and the other-activities group. It keeps references to both after Set,
    /// and NormalActivityProfitLoss in turn reads this object.
    /// </summary>
    protected EBIT _EBIT = new EBIT();
    /// <summary>
    /// EBIT minus the financial group, computed once in Page_Load before the financial signs are
    /// flipped.
    /// </summary>
    protected NormalActivityProfitLoss _NrmActPrfLss = new NormalActivityProfitLoss();
    /// <summary>
    /// Group for the accounts under the line chosen by FnsInvActBlnProfitId. It feeds the
    /// normal-activity result with its raw signs and is flipped afterwards, then bound to RptVII.
    /// </summary>
    protected Activities _FIActivities = new Activities();

    #endregion

    #region Types

    /// <summary>
    /// One profit line with its accounts. Each Add method writes the account's own value and also
    /// updates the group's total in the same call. An account must be created through AddNewAccount
    /// before any value or detail call, because those look the id up in the dictionary. Page_Load
    /// uses the group in this order: adds, then ApplySign, then CalculatePercent.
    /// </summary>
    protected class Activities
    {
        /// <summary>
        /// Display title of the line, taken from the FllName column, which joins the line code and
        /// its name with ' - '.
        /// </summary>
        public string Name;
        /// <summary>
        /// Group sum of the first balance, built up by AddAccountRmnAftClient as accounts arrive.
        /// It stays 0 when no account had a non-null value.
        /// </summary>
        public decimal RmnAftClient;
        public decimal? RmnAftClientPercent;
        public decimal RmnAftCorrections;
        public decimal? RmnAftCorrectionsPercent;

        /// <summary>
        /// Index by account id over the same Account objects that Accounts holds, so a value
        /// written through a lookup also appears in the bound list. The field is private, so ids
        /// can be registered only through AddNewAccount.
        /// </summary>
        Dictionary<int, Account> AccountsDict = new Dictionary<int, Account>();
        /// <summary>
        /// Keeps the accounts in the order they were first added, which is the order the repeaters
        /// show them. Accounts with month rows come first, in the order their first row arrives
        /// from the month query. Accounts that only have balance rows follow.
        /// </summary>
        public List<Account> Accounts = new List<Account>();
        /// <summary>
        /// Twelve group slots: index 0 holds month 1 and index 11 holds month 12.
        /// </summary>
        public MonthResult[] Results = new MonthResult[12];

        /// <summary>
        /// Fills every slot with its own MonthResult so that callers can write Total directly. A
        /// new array of a reference type otherwise starts as twelve nulls.
        /// </summary>
        public Activities()
        {
            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new MonthResult();
            }
        }

        /// <summary>
        /// Registration point for accounts. The same new Account goes into both the dictionary and
        /// the list. A repeated id is ignored, and the stored number and name are not updated, so
        /// neither collection ever holds an id twice.
        /// </summary>
        public void AddNewAccount(int id, string no, string name)
        {
            if (!AccountsDict.ContainsKey(id))
            {
                var account = new Account() { Number = no, Name = name, Id = id };
                AccountsDict.Add(id, account);
                Accounts.Add(account);
            }
        }

        /// <summary>
        /// The account must have been added through AddNewAccount first, and monthId must be 0..11.
        /// The value overwrites the account's slot but is added to the group total, so writing the
        /// same slot twice counts it twice in the group.
        /// </summary>
        public void AddAccountValue(int id, int monthId, decimal total)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that was never
            // registered. A month index outside 0..11 throws IndexOutOfRangeException.
            AccountsDict[id].Results[monthId].Total = total;
            Results[monthId].Total += total;
        }

        /// <summary>
        /// Each share is the value divided by the matching sales figure. A zero denominator skips
        /// the division: the nullable group percentages then stay null, and the non-nullable
        /// account percentages stay 0.
        /// </summary>
        public void CalculatePercent(Account total)
        {
            // Each account's share uses the same sales denominators as the group's. For example,
            // with sales of 1000 in a month, accounts of 200 and 300 get 0.2 and 0.3, and a group
            // of 500 gets 0.5.
            foreach (var account in Accounts)
            {
                for (int i = 0; i < account.Results.Length; i++)
                {
                    // Percent is a fraction, not a percentage. For example, 250 / 1000 = 0.25,
                    // which the page shows through the P2 format as 25.00%.
                    if (total.Results[i].Total != 0)
                        account.Results[i].Percent = account.Results[i].Total / total.Results[i].Total;
                }
                // The balance shares work like the month shares, but they divide by the sales
                // balances instead of the monthly sales.
                if (total.RmnAftClient != 0)
                    account.RmnAftClientPercent = account.RmnAftClient / total.RmnAftClient;

                if (total.RmnAftCorrections != 0)
                    account.RmnAftCorrectionsPercent = account.RmnAftCorrections / total.RmnAftCorrections;
            }

            for (int i = 0; i < Results.Length; i++)
            {
                if (total.Results[i].Total != 0)
                    Results[i].Percent = Results[i].Total / total.Results[i].Total;
            }
            if (total.RmnAftClient != 0)
                RmnAftClientPercent = RmnAftClient / total.RmnAftClient;

            if (total.RmnAftCorrections != 0)
                RmnAftCorrectionsPercent = RmnAftCorrections / total.RmnAftCorrections;
        }

        /// <summary>
        /// The lookup throws if the id was never added. A repeated call overwrites the previous
        /// debit flag and comment.
        /// </summary>
        public void SetAccountDetails(int id, bool debit, string trnComment)
        {
            // Called once for each balance row. The flag set here later decides, in
            // Account.ApplySign, whether the account is negated.
            AccountsDict[id].Debit = debit;
            AccountsDict[id].TrnComment = trnComment;
        }

        /// <summary>
        /// This assignment overwrites the account's value, but the group total accumulates. A
        /// duplicate balance row for one account would therefore be summed twice into the group.
        /// </summary>
        public void AddAccountRmnAftClient(int id, decimal total)
        {
            AccountsDict[id].RmnAftClient = total;
            RmnAftClient += total;
        }

        /// <summary>
        /// Follows the same rule as AddAccountRmnAftClient for the balance after corrections: the
        /// account's value is overwritten and the group's total is added to.
        /// </summary>
        public void AddAccountRmnAftCorrections(int id, decimal total)
        {
            AccountsDict[id].RmnAftCorrections = total;
            RmnAftCorrections += total;
        }

        /// <summary>
        /// Each account flips only when it is credit (Debit false), while the group totals always
        /// flip. The group sum therefore matches the sum of the displayed account values only when
        /// all accounts are credit.
        /// </summary>
        public void ApplySign()
        {
            // Each account takes its sign from its Debit flag, which SetAccountDetails set from
            // the balance row. An account that only had month rows keeps Debit false and is
            // therefore negated.
            foreach (var account in Accounts)
            {
                account.ApplySign();
            }

            // For example, a credit account at 100 and a debit account at 40 give a group total of
            // 140. After this step the accounts show -100 and 40, while the group shows -140.
            for (int i = 0; i < 12; i++)
                Results[i].Total *= -1;

            // The balances flip together with the months. A second call would therefore restore
            // the original signs for the group and for each account.
            RmnAftClient *= -1;
            RmnAftCorrections *= -1;
        }
    }

    /// <summary>
    /// EBIT adds the sales line to the other-activities line month by month and for both year-end
    /// balances. Set must be called before Calculate, or the references are null.
    /// </summary>
    protected class EBIT
    {
        public decimal RmnAftClient;
        public decimal? RmnAftClientPercent;
        public decimal RmnAftCorrections;
        public decimal? RmnAftCorrectionsPercent;

        Activities otherActivities;
        Activities activitiesProfit;
        /// <summary>
        /// Calculate overwrites each Total rather than adding to it, so calling it twice gives the
        /// same result.
        /// </summary>
        public MonthResult[] Results = new MonthResult[12];

        public EBIT()
        {
            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new MonthResult();
            }
        }

        /// <summary>
        /// The first parameter is the sales row and the second is the other-activities group.
        /// Swapping them gives the same sums, because Calculate only adds.
        /// </summary>
        public void Set(Activities activitiesProfit, Activities otherActivities)
        {
            this.otherActivities = otherActivities;
            this.activitiesProfit = activitiesProfit;
        }

        /// <summary>
        /// Both inputs are used with their signs as stored at call time. The result is not
        /// recomputed if the inputs change later.
        /// </summary>
        public void Calculate()
        {
            // For example, a sales row of 700 in March and other activities of 50 give an EBIT of
            // 750 in slot 2.
            for (int i = 0; i < 12; i++)
            {
                Results[i].Total = activitiesProfit.Results[i].Total + otherActivities.Results[i].Total;
            }
            RmnAftClient = activitiesProfit.RmnAftClient + otherActivities.RmnAftClient;
            RmnAftCorrections = activitiesProfit.RmnAftCorrections + otherActivities.RmnAftCorrections;
        }

        /// <summary>
        /// The zero rule is the same as in Activities.CalculatePercent: a month or balance with no
        /// sales leaves its share null.
        /// </summary>
        public void CalculatePercent(Account total)
        {
            for (int i = 0; i < Results.Length; i++)
            {
                if (total.Results[i].Total != 0)
                    Results[i].Percent = Results[i].Total / total.Results[i].Total;
            }

            if (total.RmnAftClient != 0)
                RmnAftClientPercent = RmnAftClient / total.RmnAftClient;

            if (total.RmnAftCorrections != 0)
                RmnAftCorrectionsPercent = RmnAftCorrections / total.RmnAftCorrections;
        }
    }

    /// <summary>
    /// The normal-activity result is EBIT minus the financial activities. For example, an EBIT of
    /// 500 and a financial figure of 120 give 380. Set must precede Calculate.
    /// </summary>
    protected class NormalActivityProfitLoss
    {
        public decimal RmnAftClient;
        public decimal? RmnAftClientPercent;
        public decimal RmnAftCorrections;
        public decimal? RmnAftCorrectionsPercent;

        Activities financeActivities;
        EBIT ebit;
        /// <summary>
        /// Calculate overwrites these totals from EBIT's totals as they stand at call time.
        /// EBIT.Calculate has to run first, otherwise this reads EBIT's initial zeros.
        /// </summary>
        public MonthResult[] Results = new MonthResult[12];

        public NormalActivityProfitLoss()
        {
            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new MonthResult();
            }
        }

        /// <summary>
        /// The finance group is stored by reference. Flipping it after Calculate, as Page_Load
        /// does, changes its displayed values but not the totals already computed here.
        /// </summary>
        public void Set(EBIT ebit, Activities financeActivities)
        {
            this.financeActivities = financeActivities;
            this.ebit = ebit;
        }

        public void Calculate()
        {
            for (int i = 0; i < 12; i++)
            {
                // The finance total is subtracted month by month, whereas EBIT adds the
                // other-activities total.
                Results[i].Total = ebit.Results[i].Total - financeActivities.Results[i].Total;
            }
            RmnAftClient = ebit.RmnAftClient - financeActivities.RmnAftClient;
            RmnAftCorrections = ebit.RmnAftCorrections - financeActivities.RmnAftCorrections;
        }

        /// <summary>
        /// Shares use the same sales base as every other group, so the four CalculatePercent calls
        /// give ratios that can be compared.
        /// </summary>
        public void CalculatePercent(Account total)
        {
            for (int i = 0; i < Results.Length; i++)
            {
                if (total.Results[i].Total != 0)
                    Results[i].Percent = Results[i].Total / total.Results[i].Total;
            }

            if (total.RmnAftClient != 0)
                RmnAftClientPercent = RmnAftClient / total.RmnAftClient;

            if (total.RmnAftCorrections != 0)
                RmnAftCorrectionsPercent = RmnAftCorrections / total.RmnAftCorrections;
        }
    }

    /// <summary>
    /// Holds the same month slots and balance fields as the aggregate classes, with nullable
    /// balance shares. It has no methods and carries only data.
    /// </summary>
    protected class FinancialAndInvestmentActivities
    {
        public decimal RmnAftClient;
        public decimal? RmnAftClientPercent;
        public decimal RmnAftCorrections;
        public decimal? RmnAftCorrectionsPercent;
        public MonthResult[] Results = new MonthResult[12];

        public FinancialAndInvestmentActivities()
        {
            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new MonthResult();
            }
        }
    }

    /// <summary>
    /// One account row: its number, name, debit flag and comment, its twelve month totals and its
    /// two balances with their shares. The two balance share fields here are non-nullable, unlike
    /// the month shares in Results and the group balance shares.
    /// </summary>
    protected class Account
    {
        /// <summary>
        /// Defaults to false, so ApplySign treats an account that never got SetAccountDetails as
        /// credit.
        /// </summary>
        public bool Debit;
        public int Id;
        public string Number;
        public string Name;
        public string TrnComment;
        public decimal RmnAftClient;
        /// <summary>
        /// Stays 0 rather than null when the sales balance is zero.
        /// </summary>
        public decimal RmnAftClientPercent;
        public decimal RmnAftCorrections;
        public decimal RmnAftCorrectionsPercent;
        public MonthResult[] Results = new MonthResult[12];

        /// <summary>
        /// Uses the same slot setup as Activities, so month writes never meet a null slot.
        /// </summary>
        public Account()
        {
            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new MonthResult();
            }
        }

        /// <summary>
        /// Debit accounts keep their sign and credit accounts are negated. Percent fields are left
        /// untouched, so this must run before CalculatePercent.
        /// </summary>
        public void ApplySign()
        {
            // Credit is the default sign. For example, a credit total of 250 becomes -250, while a
            // debit total of 250 stays 250.
            int sign = -1;
            if (Debit)
                sign = 1;

            for (int i = 0; i < 12; i++)
                Results[i].Total *= sign;

            RmnAftClient *= sign;
            RmnAftCorrections *= sign;
        }
    }

    /// <summary>
    /// Percent stays null until a non-zero denominator is seen.
    /// </summary>
    protected class MonthResult
    {
        /// <summary>
        /// Starts at 0, so a month without data shows zero.
        /// </summary>
        public decimal Total;
        public decimal? Percent;
    }    

    #endregion

    #region Methods

    /// <summary>
    /// Runs the whole calculation in a fixed order: the other-activities block, the financial
    /// block, the sales row, EBIT and the normal-activity result, the sales base, then the shares
    /// and the repeater bindings. Each step reads the state left by the earlier ones, so moving a
    /// step changes the signs or values that later steps see.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The analysis is built only on the first request. Postbacks rely on the controls' view
        // state instead of re-querying.
        if (!IsPostBack)
        {
            #region Pajamos
          
            // GetDataRow expects one BlnProfit row for the Settings column named here. The column
            // name is spliced into the SQL text, so it must be a fixed identifier.
            var blnLine = DbServer.Main.GetDataRow(SQLBlnLine("OthActBlnProfitId"));
            // FllName is the line code and name joined with ' - ' by SQLBlnLine, for example a
            // code 6.2 followed by the line name.
            _OtherActivities.Name = blnLine["FllName"].ToString();

            // Month rows as stored in AccMonthTrnDC, for accounts whose line sits directly under
            // the configured parent line.
            var dtAccMonthTrnDC = DbServer.Main.GetDataTable(SQLAccountMonths("OthActBlnProfitId"));
            // Balance rows, one per account under the same parent line, each carrying both
            // balances, the debit flag and the comment.
            var dtRemaining = DbServer.Main.GetDataTable(SqlRemainings("OthActBlnProfitId"));

            // Groups the month rows by account in order of first appearance. AccountId and MonthId
            // are read through .Value, so every row must have them filled. The query runs only
            // when the loop below enumerates it.
            var monthTotalsByAccount = from s in dtAccMonthTrnDC.AsEnumerable()
                                           select new { AccoutId = s["AccountId"].ToInt().Value, MonthId = s["MonthId"].ToInt().Value, Row = s } into s
                                           group s by s.AccoutId into g
                                           select g;

            // This projection is deferred like the grouping above and runs only when its loop
            // enumerates it. Debit is read through .Value, so every balance row must carry the
            // flag.
            var dtRemainings = from s in dtRemaining.AsEnumerable()
                               select new
                               {
                                   AccoutId = s["AccountId"].ToInt().Value,
                                   No = s["No"].ToString(),
                                   Name = s["Name"].ToString(),
                                   Debit = s["Debit"].ToBool().Value,
                                   TrnComment = s["TrnComment"].ToString(),
                                   RmnAfterClient = s["RmnAftClient"].ToDecimal(),
                                   RmnAfterCorrections = s["RmnAftCorections"].ToDecimal()
                               };

            // Accounts are visited in group order. Within an account the months are sorted, which
            // fixes the order of the AddAccountValue calls but does not change any total.
            foreach (var accountMonthTotals in monthTotalsByAccount)
            {

                // The slot is MonthId - 1, so a month without a row for this account stays at
                // zero. A MonthId outside 1..12 would overrun the 12-slot array.
                foreach (var monthTotal in from s in accountMonthTotals orderby s.MonthId select s)
                {
                    // This is called once per month row, but AddNewAccount ignores repeats, so an
                    // account is created from its first row only and keeps that row's number and
                    // name.
                    _OtherActivities.AddNewAccount(monthTotal.AccoutId, monthTotal.Row["No"].ToString(), monthTotal.Row["Name"].ToString());

                    // The value is the debit-plus-credit sum that SQLAccountMonths returns for
                    // that account and month.
                    var total = monthTotal.Row["Total"].ToDecimal();

                    // A null total leaves the slot at zero.
                    if (total != null)
                    {
                        _OtherActivities.AddAccountValue(monthTotal.AccoutId, monthTotal.MonthId - 1, total.Value);
                    }

                }
            }
            // Balance rows are applied after all month rows. An account therefore takes its Debit
            // flag and comment only from here, and its number and name from whichever of the two
            // queries listed it first.
            foreach (var remaining in dtRemainings)
            {
                // An account with balance rows but no month rows is added here, so the dictionary
                // lookup inside SetAccountDetails finds it.
                _OtherActivities.AddNewAccount(remaining.AccoutId, remaining.No, remaining.Name);
                _OtherActivities.SetAccountDetails(remaining.AccoutId, remaining.Debit, remaining.TrnComment);
                // A null balance leaves both the account and the group unchanged, so the account
                // keeps 0.
                if (remaining.RmnAfterClient != null)
                    _OtherActivities.AddAccountRmnAftClient(remaining.AccoutId, remaining.RmnAfterClient.Value);

                if (remaining.RmnAfterCorrections != null)
                    _OtherActivities.AddAccountRmnAftCorrections(remaining.AccoutId, remaining.RmnAfterCorrections.Value);
            }
            #endregion

            #region Finansines veiklos

            // The financial block repeats the same steps for the line configured in
            // FnsInvActBlnProfitId and fills _FIActivities instead.
            blnLine = DbServer.Main.GetDataRow(SQLBlnLine("FnsInvActBlnProfitId"));
            _FIActivities.Name = blnLine["FllName"].ToString();

            dtAccMonthTrnDC = DbServer.Main.GetDataTable(SQLAccountMonths("FnsInvActBlnProfitId"));
            dtRemaining = DbServer.Main.GetDataTable(SqlRemainings("FnsInvActBlnProfitId"));

            // The variables from the first block can be reassigned here because anonymous types
            // with the same member names, types and order are one type within an assembly.
            // Changing a member in only one of the two projections would stop this from compiling.
            monthTotalsByAccount = from s in dtAccMonthTrnDC.AsEnumerable()
                                   select new { AccoutId = s["AccountId"].ToInt().Value, MonthId = s["MonthId"].ToInt().Value, Row = s } into s
                                   group s by s.AccoutId into g
                                   select g;

            dtRemainings = from s in dtRemaining.AsEnumerable()
                           select new
                           {
                               AccoutId = s["AccountId"].ToInt().Value,
                               No = s["No"].ToString(),
                               Name = s["Name"].ToString(),
                               Debit = s["Debit"].ToBool().Value,
                               TrnComment = s["TrnComment"].ToString(),
                               RmnAfterClient = s["RmnAftClient"].ToDecimal(),
                               RmnAfterCorrections = s["RmnAftCorections"].ToDecimal()
                           };




            foreach (var accountMonthTotals in monthTotalsByAccount)
            {

                // The slot is MonthId - 1, as in the other-activities block, so a month without a
                // row for the account stays at zero.
                foreach (var monthTotal in from s in accountMonthTotals orderby s.MonthId select s)
                {
                    _FIActivities.AddNewAccount(monthTotal.AccoutId, monthTotal.Row["No"].ToString(), monthTotal.Row["Name"].ToString());

                    var total = monthTotal.Row["Total"].ToDecimal();

                    if (total != null)
                    {
                        _FIActivities.AddAccountValue(monthTotal.AccoutId, monthTotal.MonthId - 1, total.Value);
                    }

                }
            }
            foreach (var remaining in dtRemainings)
            {
                // As above, an account with a balance row but no month rows is added first, so
                // the dictionary lookup finds it.
                _FIActivities.AddNewAccount(remaining.AccoutId, remaining.No, remaining.Name);
                _FIActivities.SetAccountDetails(remaining.AccoutId, remaining.Debit, remaining.TrnComment);
                if (remaining.RmnAfterClient != null)
                    _FIActivities.AddAccountRmnAftClient(remaining.AccoutId, remaining.RmnAfterClient.Value);

                if (remaining.RmnAfterCorrections != null)
                    _FIActivities.AddAccountRmnAftCorrections(remaining.AccoutId, remaining.RmnAfterCorrections.Value);
            }
            #endregion


            // This footer row supplies the sales line that feeds EBIT: M1..M12 plus the two
            // year-end balances. Columns that come back null leave zeros.
            var footerMonthResults = DbServer.Main.GetDataRow(SQLMainFooter2());
            // A bare Activities used only to hold the sales row. It gets no accounts, only the
            // twelve month totals and both balances, which EBIT.Calculate then reads.
            var saleIncomeActivities = new Activities();

            #region Pardavimo pajamu ismokos

            // Each M column lands in slot monthId - 1, so M3, for example, fills Results[2]. A
            // null column leaves that slot at 0.
            for (int monthId = 1; monthId <= 12; monthId++)
            {
                // Column names are built as M1..M12, matching the aliases in the footer query.
                var m = footerMonthResults[DomainHelpers.Arguments("M{0}", monthId)].ToDecimal();
                if (m != null)
                    saleIncomeActivities.Results[monthId-1].Total = m.Value;
            }

            // The balance column is read by its query alias, and a null keeps the balance at 0.
            var rmnAftClient = footerMonthResults["RmnAftClient"].ToDecimal();
            if (rmnAftClient != null)
                saleIncomeActivities.RmnAftClient = rmnAftClient.Value;

            // The column name is spelled as in the query alias; renaming either side breaks the
            // lookup silently, because ToDecimal on a missing column is not null-checked here.
            var rmnAftCorrections = footerMonthResults["RmnAftCrorections"].ToDecimal();
            if (rmnAftCorrections != null)
                saleIncomeActivities.RmnAftCorrections = rmnAftCorrections.Value;		
			
			#endregion
        
            // The other-activity totals are flipped before EBIT, so they share the sign of the
            // sales row. The financial totals stay raw here, and the normal-activity result
            // subtracts them.
            _OtherActivities.ApplySign();
            // Set only stores references. Calculate then adds the sales row to the other
            // activities, which have already been flipped.
            _EBIT.Set(saleIncomeActivities, _OtherActivities);
            _EBIT.Calculate();
            // This has to follow _EBIT.Calculate, because Calculate below reads EBIT's finished
            // totals.
            _NrmActPrfLss.Set(_EBIT, _FIActivities);
            _NrmActPrfLss.Calculate();

            // This is a separate query that yields the raw sales sums used as the percentage base.
            // Its balance column is spelled RmnAftCorrections, unlike the footer's
            // RmnAftCrorections.
            var footerFinanceResults = DbServer.Main.GetDataRow(SqlSaleIncomeTotal());
            
            // A standalone Account used only as the denominator for all shares. It is never added
            // to any group.
            var salesTotal = new Account();
            for (int monthId = 1; monthId <= 12; monthId++)
            {
                // The column naming matches the footer row: M1..M12 go to slots 0..11, and a null
                // leaves 0.
                var m = footerFinanceResults[DomainHelpers.Arguments("M{0}", monthId)].ToDecimal();
                if (m != null)
                    salesTotal.Results[monthId-1].Total = m.Value;
            }

            // The sales balances overwrite the variables reused from the footer row, so no value
            // from that row carries over.
            rmnAftClient = footerFinanceResults["RmnAftClient"].ToDecimal();
            if (rmnAftClient != null)
                salesTotal.RmnAftClient = rmnAftClient.Value;

            rmnAftCorrections = footerFinanceResults["RmnAftCorrections"].ToDecimal();
            if (rmnAftCorrections != null)
                salesTotal.RmnAftCorrections = rmnAftCorrections.Value;
            // salesTotal is a fresh Account whose Debit is false, so ApplySign uses -1 and negates
            // every month and both balances. A raw -1000 from the sales query becomes 1000, the
            // positive base for all percentages.
            salesTotal.ApplySign();

            // The financial totals are flipped after the normal-activity result has captured them,
            // so only the displayed detail rows and group totals change sign.
            _FIActivities.ApplySign();

            // Percentages are taken after ApplySign, so each share is a ratio of already-flipped
            // values. For example, an account total of 200 against a flipped sales total of 1000
            // gives 0.2.
            _OtherActivities.CalculatePercent(salesTotal);
            // The remaining calls use the same flipped sales base. A zero sales month therefore
            // leaves that month's share null for every account and group.
            _FIActivities.CalculatePercent(salesTotal);
            _EBIT.CalculatePercent(salesTotal);
            _NrmActPrfLss.CalculatePercent(salesTotal);

            // Page-level binding runs before the repeaters get their sources. The main repeater is
            // then driven by dtSrcBlnProfit through SQLMain.
            DataBind();
            dtSrcBlnProfit.SetSql(SQLMain());
            // Binding comes after CalculatePercent, so the repeater reads finished values, with
            // accounts in the order they were added.
            RptVI.DataSource = _OtherActivities.Accounts;
            RptVI.DataBind();

            // The financial repeater shows the values after their late flip, while _NrmActPrfLss
            // was computed from the earlier signs.
            RptVII.DataSource = _FIActivities.Accounts;
            RptVII.DataBind();
    
        }
    }

    /// <summary>
    /// Handles each line of the main repeater. Items get the per-line account query for their
    /// nested data source, and the footer gets totals from two one-row queries. Other item types,
    /// such as the header, pass through both branches unchanged.
    /// </summary>
    protected void rptMain_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // DataItem is the DataRowView from the SQLMain result, so Id and Debit are that line's
            // columns. Debit is cast straight to bool, so it must not be DBNull.
            var bnlPrfitId = (e.Item.DataItem as DataRowView)["Id"].ToString();
            // The debit flag is sent to SQL as "1" or "0". The query turns "0" into a -1
            // multiplier, so credit lines are shown negated.
            var debit = (bool)(e.Item.DataItem as DataRowView)["Debit"] ? "1" : "0";
            // The nested data source must exist in the item template, because SetSql is called on
            // it directly.
            var dtSrc1 = (SqlDataSource)e.Item.FindControl("dtSrcMainItems");
            dtSrc1.SetSql(SQLMainItems(bnlPrfitId, debit));
        }
        else if (e.Item.ItemType == ListItemType.Footer)
        {
            // Two one-row footer queries are needed: one gives the summed cost lines and the other
            // gives sales minus those costs. Each label pair is filled only if the template
            // contains it.
            var fotterBns = DbServer.Main.GetDataTable(SQLMainFooter());
            // SQLMainFooter2 is the same query Page_Load used for the sales row. It runs again
            // here to fill the second label set.
            var fotterBns2 = DbServer.Main.GetDataTable(SQLMainFooter2());

            // Label ids are built from a prefix plus the month number, so the template must name
            // them lblM1..lblM12 and so on for FindControl to find them.
            for (int monthIndex = 1; monthIndex <= 12; monthIndex++)
            {
                var lblM = (Label)e.Item.FindControl("lblM" + monthIndex);
                var lblP = (Label)e.Item.FindControl("lblP" + monthIndex);
                var lM = (Label)e.Item.FindControl("lM" + monthIndex);
                var lP = (Label)e.Item.FindControl("lP" + monthIndex);

                if (lblM != null && lblP != null)
                {
                    // #,##0.00 prints thousands separators and two decimals. For example, 1234.5
                    // prints as 1,234.50.
                    lblM.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["M" + monthIndex]);
                    // P2 multiplies by 100. For example, a stored 0.125 is shown as 12.50%.
                    lblP.Text = String.Format("{0:P2}", fotterBns.Rows[0]["P" + monthIndex]);
                }

                // The second label set shows sales minus costs. A template with only one set
                // leaves the other pair untouched.
                if (lM != null && lP != null)
                {
                    lM.Text = String.Format("{0:#,##0.00}", fotterBns2.Rows[0]["M" + monthIndex]);
                    lP.Text = String.Format("{0:P2}", fotterBns2.Rows[0]["P" + monthIndex]);
                }
            }

            // The eight balance labels are written without null checks, so the footer template
            // must contain all of them.
            var lblRmnAftClient = (Label)e.Item.FindControl("lblRmnAftClient");
            var lblRmnAftClientPercent = (Label)e.Item.FindControl("lblRmnAftClientPercent");
            var lblRmnAftCorrections = (Label)e.Item.FindControl("lblRmnAftCorrections");
            var lblRmnAftCorrectionsPercent = (Label)e.Item.FindControl("lblRmnAftCorrectionsPercent");

            var lRmnAftClient = (Label)e.Item.FindControl("lRmnAftClient");
            var lRmnAftClientPercent = (Label)e.Item.FindControl("lRmnAftClientPercent");
            var lRmnAftCorrections = (Label)e.Item.FindControl("lRmnAftCorrections");
            var lRmnAftCorrectionsPercent = (Label)e.Item.FindControl("lRmnAftCorrectionsPercent");

            // The balance columns are read by their aliases, using the RmnAftCrorections spelling
            // that both footer queries return.
            lblRmnAftClient.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["RmnAftClient"]);
            lblRmnAftClientPercent.Text = String.Format("{0:P2}", fotterBns.Rows[0]["RmnAftClientPercent"]);
            lblRmnAftCorrections.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["RmnAftCrorections"]);
            lblRmnAftCorrectionsPercent.Text = String.Format("{0:P2}", fotterBns.Rows[0]["RmnAftCrorectionsPercent"]);
            lRmnAftClient.Text = String.Format("{0:#,##0.00}", fotterBns2.Rows[0]["RmnAftClient"]);
            lRmnAftClientPercent.Text = String.Format("{0:P2}", fotterBns2.Rows[0]["RmnAftClientPercent"]);
            lRmnAftCorrections.Text = String.Format("{0:#,##0.00}", fotterBns2.Rows[0]["RmnAftCrorections"]);
            lRmnAftCorrectionsPercent.Text = String.Format("{0:P2}", fotterBns2.Rows[0]["RmnAftCrorectionsPercent"]);
        }
    }

    /// <summary>
    /// Works like rptMain_ItemDataBound one level down. Each account item gets the month query for
    /// its own nested source, and the footer gets the totals for its line.
    /// </summary>
    protected void rptMainItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            // Id is the account id from the SQLMainItems row, and Debit is the line's flag from
            // BlnProfit. The flag is passed on so that the month rows use the same sign as the
            // account row.
            var accountId = (e.Item.DataItem as DataRowView)["Id"].ToString();
            var debit = (bool)(e.Item.DataItem as DataRowView)["Debit"] ? "1" : "0";
            var dtSrc1 = (SqlDataSource)e.Item.FindControl("dtSrcMainItemsMonths");
            dtSrc1.SetSql(SQLMainItemsMonths(accountId, debit));
        }
        else if (e.Item.ItemType == ListItemType.Footer)
        {
            // The hidden fields are read from the first child of the parent control, where the
            // template places the profit-line id and debit flag. If either is missing or not an
            // integer, the footer stays empty.
            var hfBlnPrfitId = (HiddenField)e.Item.Parent.Controls[0].FindControl("hfBlnProfitId");
            var hfDebit = (HiddenField)e.Item.Parent.Controls[0].FindControl("hfDebit");

            // TryParse rejects empty or non-numeric values. The parsed id is turned back into a
            // string before it is spliced into the footer query.
            int blnProfitId;
            if (hfBlnPrfitId != null && hfDebit != null && int.TryParse(hfBlnPrfitId.Value, out blnProfitId))
            {
                // Boolean.Parse accepts only "True" or "False", case-insensitive. Any other hidden
                // value throws.
                var fotterBns = DbServer.Main.GetDataTable(SQLMainItemsFooter(blnProfitId.ToString(), Boolean.Parse(hfDebit.Value) ? "1" : "0"));
                // Only the lblM and lblP pairs are filled here, and a missing pair is skipped, as
                // in the main footer.
                for (int monthIndex = 1; monthIndex <= 12; monthIndex++)
                {
                    var lblM = (Label)e.Item.FindControl("lblM" + monthIndex);
                    var lblP = (Label)e.Item.FindControl("lblP" + monthIndex);

                    if (lblM != null && lblP != null)
                    {
                        lblM.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["M" + monthIndex]);
                        lblP.Text = String.Format("{0:P2}", fotterBns.Rows[0]["P" + monthIndex]);
                    }

                }

                // As in the main footer, these four labels are written without null checks, so
                // they must exist in this footer template.
                var lblRmnAftClient = (Label)e.Item.FindControl("lblRmnAftClient");
                var lblRmnAftClientPercent = (Label)e.Item.FindControl("lblRmnAftClientPercent");
                var lblRmnAftCorrections = (Label)e.Item.FindControl("lblRmnAftCorrections");
                var lblRmnAftCorrectionsPercent = (Label)e.Item.FindControl("lblRmnAftCorrectionsPercent");

                lblRmnAftClient.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["RmnAftClient"]);
                lblRmnAftClientPercent.Text = String.Format("{0:P2}", fotterBns.Rows[0]["RmnAftClientPercent"]);
                lblRmnAftCorrections.Text = String.Format("{0:#,##0.00}", fotterBns.Rows[0]["RmnAftCrorections"]);
                lblRmnAftCorrectionsPercent.Text = String.Format("{0:P2}", fotterBns.Rows[0]["RmnAftCrorectionsPercent"]);
            }

        }
    }

    #region Sql

    /// <summary>
    /// This returns the tree row whose id equals the given Settings column. The sort key joins the
    /// Type and 1000 + No*10 per level with '$'. For example, No 3 gives 1030, or 1031 when
    /// SortType is non-zero, which sorts it just after a sibling with the same number.
    /// </summary>
    string SQLBlnLine(string columnId)
    {
        // The recursive CTE walks BlnProfit from the roots down. The anchor takes the rows with no
        // parent at level 0, and each step joins children to their parent and adds one level. When
        // CodeType is 0 the child's code is appended to the parent's with a dot, otherwise the
        // child's own code stands alone; for example, parent 6 and child 2 give 6.2. SortTmp
        // always uses the 1000 + No*10 form, so a parent's SortType does not carry into its
        // children's keys.
        return DomainHelpers.Arguments(@"
            with BlnProfitTree(Id, ParentId, SgnLvlGroupId, [Level], Code, Sort, SortTmp) as
			(
				select Id, ParentId, SgnLvlGroupId, 0, convert(nvarchar(20), Code), 
					case BlnProfit.SortType when 0 then convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
														else convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1001 + No * 10)) end, 
					convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
				from BlnProfit
				where ParentId is null
				
				union all
					
				select T1.Id, T1.ParentId, T1.SgnLvlGroupId, T2.[Level] + 1, 
					case T1.CodeType when 0 then convert(nvarchar(20), T2.Code + '.' + T1.Code) else T1.Code end,
					case T1.SortType when 0 then convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
														else convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1001 + No * 10)) end,
				convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
				from BlnProfit T1
					join BlnProfitTree T2 on T1.ParentId = T2.Id
			)
			select T1.Id, T1.ParentId, T1.Code + ' - ' + T2.Name FllName, T2.Debit
			from BlnProfitTree T1
				join BlnProfit T2 on T2.Id = T1.Id
			where exists
			(
				select *
				from Settings
				where {0} = T1.Id					
			)
        ", columnId);
    }

    /// <summary>
    /// Total adds debit and credit, so the stored signs are expected to already differ by side.
    /// Only accounts directly under the configured parent line are returned.
    /// </summary>
    string SQLAccountMonths(string columnId)
    {
        // A null debit or credit counts as 0, so a debit of 150 with no credit gives 150. The
        // inner join to Months keeps only rows whose MonthId appears in Months. The scalar
        // subquery on Settings needs at most one Settings row, otherwise SQL Server raises an
        // error.
        return string.Format(@"
					select T1.MonthId, T1.AccountId, T3.No, T3.Name, isnull(T1.Debit, 0) + isnull(T1.Credit, 0) Total
						from AccMonthTrnDC T1
							join Months T2 on T1.MonthId = T2.No
	                        join Accounts T3 on T1.AccountId = T3.Id
                            join BlnProfit T4 on T4.Id = T3.BlnProfitId
						where T4.ParentId = (select {0} from Settings)
				", columnId);
    }

    /// <summary>
    /// The balance after client corrections is the opening balance plus yearly turnover plus client
    /// debit and credit corrections. The balance after audit corrections also adds this account's
    /// own corrections and subtracts those booked against it as the counter account.
    /// </summary>
    string SqlRemainings(string columnId)
    {
        // OtherAccountCorrections books each correction negatively against its counter account.
        // For example, a correction of 50 on account A with counter account B adds 50 to A and -50
        // to B. The final select's unqualified Debit can only come from Accounts, because
        // Turnovers has no such column, so the sign flag is per account. The left joins keep
        // accounts with no turnover or corrections, and the missing parts count as 0.
        return string.Format(@"
				
                    with YearTurnover (AccountId, SumDebit, SumCredit) as
				    (
					    select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					    from accMonthTrnDC
					    group by AccountId
				    ),
				    ThisAccountCorrections (AccountId, CrcAmount) as
				    (
					    select AccountId, sum(isnull(CrcAmount, 0))
					    from AccAnlData
					    group by AccountId
				    ),
				    OtherAccountCorrections (AccountId, CrcAmount) as
				    (
					    select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					    from AccAnlData
					    group by CrcCrsAccountId
				    ),
				    Turnovers (AccountId, RmnAftClient, RmnAftCorections) as
				    (
					    select T1.Id, isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						    isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
					    from Accounts T1 
						    left join YearTurnover T2 on T1.Id = T2.AccountId
						    left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						    left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
                            join BlnProfit T5 on T5.Id = T1.BlnProfitId
						where T5.ParentId = (select {0} from Settings)
				    )
				    select T1.AccountId, T2.No, T2.Name, T1.RmnAftClient, T1.RmnAftCorections, Debit, T2.TrnComment
					from Turnovers T1
                            join  Accounts T2 on T2.Id = T1.AccountId
				", columnId);
    }   

    /// <summary>
    /// This returns a single row with sales M1..M12, the P flags and the two sales balances. A P
    /// flag is 1 when the month's sum is non-zero and 0 otherwise, so the sales row shows 100% or
    /// 0%.
    /// </summary>
    string SqlSaleIncomeTotal()
    {
        // The pivot keeps the smallest DC for each account and month, which is the month's amount
        // when an account has one row per month, and isnull turns missing months into 0. Both
        // aggregates lack a group by, so each returns one row even on empty input, and the cross
        // join yields exactly one result row. With no sales accounts the sums are null, and
        // Page_Load turns them into zeros.
        return @"
    		        with YearTurnover (AccountId, SumDebit, SumCredit) as
					(
						select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
						from accMonthTrnDC
						group by AccountId
					),
					ThisAccountCorrections (AccountId, CrcAmount) as
					(
						select AccountId, sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by AccountId
					),
					OtherAccountCorrections (AccountId, CrcAmount) as
					(
						select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by CrcCrsAccountId
					),
					Turnovers(Id, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime) as
					(
						select T1.Id, 
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
						from Accounts T1 
							left join YearTurnover T2 on T1.Id = T2.AccountId
							left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
							left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
					),
					Q (AccountId, MonthId, DC) as
					(
						select AccountId, MonthId, isnull(Debit, 0) + isnull(Credit, 0)
						from AccMonthTrnDC
					),
					SlsIncExpAll (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
					(
						select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
							isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
						from (select AccountId, MonthId, DC from Q) X 
							pivot (min(DC) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
					),
  					SlsIncRmnSums(RmnAftClient, RmnAftCorrections) as
  					(
  						select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
  						from Turnovers T1
  							join Accounts T2 on T1.Id = T2.Id
  						where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
  					),
					SlsIncSums(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12) as	-- pirma eilute
					(
						select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12]),
							case sum([1]) when 0 then 0 else 1 end, case sum([2]) when 0 then 0 else 1 end, case sum([3]) when 0 then 0 else 1 end,
							case sum([4]) when 0 then 0 else 1 end, case sum([5]) when 0 then 0 else 1 end, case sum([6]) when 0 then 0 else 1 end,
							case sum([7]) when 0 then 0 else 1 end, case sum([8]) when 0 then 0 else 1 end, case sum([9]) when 0 then 0 else 1 end,
							case sum([10]) when 0 then 0 else 1 end, case sum([11]) when 0 then 0 else 1 end, case sum([12]) when 0 then 0 else 1 end
						from SlsIncExpAll T1
							join Accounts T2 on T1.AccountId = T2.Id
						where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)

					)
                    select T1.*, T2.* from SlsIncSums T1
                        cross join SlsIncRmnSums T2
           ";
    }

    string SQLMainItems1(string blnProfitId, string debit)
    {
        // The debit argument becomes the multiplier @sm: '1' keeps the balances as stored, and '0'
        // is turned into -1. Both balances are multiplied by @sm, while their shares divide the
        // raw balance by the raw sales balance from TotalSums and fall back to 0 when that balance
        // is zero.
        return string.Format(@"
				declare @sm dtId
				set @sm = {1}
				if @sm = 0 begin set @sm = -1 end;

				with YearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				ThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				OtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				Turnovers (Id, RmnAftClient, RmnAftCorections) as
				(
					select T1.Id, isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				TotalSums (TotalSum1, TotalSum2) as
				(
					select sum(isnull(T2.RmnAftClient, 0)), sum(isnull(T2.RmnAftCorections, 0))
					from Accounts T1
						join Turnovers T2 on T1.Id = T2.Id
					where T1.BlnProfitId = (select SlsIncBlnProfitId from Settings)
				),
				Q(Id, No, Name, RmnAftClient, RmnAftClientPercent, RmnAftCorections, RmnAftCorectionsPercent, TrnComment, BlnProfitId, Debit) as
				(
					select T1.Id, T1.No, T1.Name, @sm * T2.RmnAftClient,
						case
							when  TotalSum1 = 0 then 0
							else  (T2.RmnAftClient / TotalSum1)
						end, @sm * T2.RmnAftCorections,
						case
							when  TotalSum2 = 0 then 0
							else  (T2.RmnAftCorections / TotalSum2)
						end, T1.TrnComment, T1.BlnProfitId, T3.Debit
					from Accounts T1
						join Turnovers T2 on T1.Id = T2.Id
						left join BlnProfit T3 on T1.BlnProfitId = T3.Id
						cross join TotalSums
					where T1.BlnProfitId = {0}
				)
				select *
				from Q
			", blnProfitId, debit);
    }

    /// <summary>
    /// This lists the four Settings-selected profit lines: sales income, sales cost, sales expense
    /// and administrative expense. The rows are ordered by the same '$'-joined sort key as the line
    /// query.
    /// </summary>
    string SQLMain()
    {
        // The recursive CTE rebuilds the same codes and sort keys as SQLBlnLine, using varchar
        // instead of nvarchar, and the filter keeps only the four lines named in Settings.
        // Ordering by Sort compares the '$'-joined keys as text. Parts of equal width keep that
        // text order equal to numeric order; for example, 1$1030 sorts before 1$1100.
        return @"
          	with  BlnProfitOrder(Id, ParentId, [Level], Code, Sort, SortTmp) as -- suformuojamas rusiavimo pozymis ir kodas
	            (
		            select T1.Id, T1.ParentId, 0, convert(varchar(100), T1.Code), 
			            case T1.SortType
				            when 0 then convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
				            else convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1001 + No * 10))
			            end, 
			            convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
		            from BlnProfit T1
		            where ParentId is null
            		
		            union all
            			
		            select T1.Id, T1.ParentId, T5.[Level] + 1, 
			            case T1.CodeType
				            when 0 then convert(varchar(100), T5.Code + '.' + T1.Code)
				            else convert(varchar (100), T1.Code)
			            end,
			            case T1.SortType
				            when 0 then convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
				            else convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1001 + No * 10))
			            end,
			            convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
		            from BlnProfit T1 
			            inner join BlnProfitOrder T5 on T1.ParentId = T5.Id
                )

			select T1.Id, T1.ParentId, T1.Code + ' - ' + T2.Name FllName, T2.Debit
			from BlnProfitOrder T1
				join BlnProfit T2 on T2.Id = T1.Id
			where exists
			(
				select *
				from Settings
				where SlsIncBlnProfitId = T1.Id
					or SlsCstBlnProfitId = T1.Id
					or SlsExpBlnProfitId = T1.Id
					or AdmExpBlnProfitId = T1.Id
			)
			order by Sort
        ";
    }

    string SQLMainItems(string blnProfitId, string debit)
    {
        // The rows come from one line's accounts, and the cross join pairs each with the single
        // TotalSums row. With @sm set as in SQLMainItems1, a raw balance of -200 against a raw
        // sales balance of -1000 gives a share of 0.2, and a debit argument of '0' shows the
        // balance as 200. The Debit column comes from the line in BlnProfit.
        return string.Format(@"
				declare @sm dtId
				set @sm = {1}
				if @sm = 0 begin set @sm = -1 end;

				with YearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				ThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				OtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				Turnovers (Id, RmnAftClient, RmnAftCorections) as
				(
					select T1.Id, isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				TotalSums (TotalSum1, TotalSum2) as
				(
					select sum(isnull(T2.RmnAftClient, 0)), sum(isnull(T2.RmnAftCorections, 0))
					from Accounts T1
						join Turnovers T2 on T1.Id = T2.Id
					where T1.BlnProfitId = (select SlsIncBlnProfitId from Settings)
				),
				Q(Id, No, Name, RmnAftClient, RmnAftClientPercent, RmnAftCorections, RmnAftCorectionsPercent, TrnComment, BlnProfitId, Debit) as
				(
					select T1.Id, T1.No, T1.Name, @sm * T2.RmnAftClient,
						case
							when  TotalSum1 = 0 then 0
							else  (T2.RmnAftClient / TotalSum1)
						end, @sm * T2.RmnAftCorections,
						case
							when  TotalSum2 = 0 then 0
							else  (T2.RmnAftCorections / TotalSum2)
						end, T1.TrnComment, T1.BlnProfitId, T3.Debit
					from Accounts T1
						join Turnovers T2 on T1.Id = T2.Id
						left join BlnProfit T3 on T1.BlnProfitId = T3.Id
						cross join TotalSums
					where T1.BlnProfitId = {0}
				)
				select *
				from Q
			", blnProfitId, debit);
    }

    /// <summary>
    /// Q1 negates the monthly sales sum so that sales act as a positive base. The share is rounded
    /// to two decimals by numeric(12, 2). For example, 333 / 1000 gives 0.33.
    /// </summary>
    string SQLMainItemsMonths(string accountId, string debit)
    {
        // Q takes this account's rows, and Q1 takes the negated sales sum for each month. The
        // inner join drops any month that has no sales rows, even if the account has a value
        // there. For example, with @sm of -1, an account total of -150 and a sales sum of -600
        // give a Total of 150 and a SalesPercent of 150 / 600 = 0.25.
        return string.Format(@"
					declare @sm dtId
					set @sm = {1}
					if @sm = 0 begin set @sm = -1 end;

					with Q(Id, AccountId, MonthId, Total) as
					(
						select T1.Id, T1.AccountId, T1.MonthId, isnull(T1.Debit, 0) + isnull(T1.Credit, 0)
						from AccMonthTrnDC T1
							join Months T2 on T1.MonthId = T2.No
						where T1.AccountId = {0}
					),
					Q1(MonthId, TotalSum) as
					(
						select T1.MonthId, -sum(isnull(T1.Debit, 0) + isnull(T1.Credit, 0)) IncTotalSum
						from AccMonthTrnDC T1
							join Months T2 on T1.MonthId = T2.No
							join Accounts T3 on T1.AccountId = T3.Id
						where T3.BlnProfitId = (select SlsIncBlnProfitId from Settings)
						group by T1.MonthId
					)
					select @sm * Q.Total Total,
						case
							when Q1.TotalSum = 0 then 0
							else  convert(numeric(12, 2), @sm * Q.Total / Q1.TotalSum)
						end SalesPercent
					from Q
						join Q1 on Q.MonthId = Q1.MonthId
					order by Q.MonthId
				", accountId, debit);
    }

    string SQLMainItemsFooter(string blnProfitId, string debit)
    {
        // SlsOthers sums one line's accounts per month, and SlsOthersSums divides those sums by
        // the negated sales sum. For example, a line total of 300 against sales of -1000 gives 300
        // / 1000 = 0.3. The balance shares in Remaining divide by the sales balance as stored.
        // QEnd multiplies the month amounts, the month shares and both balances by @sm, and
        // renames the balances to the RmnAftCrorections spelling the footer labels read.
        return string.Format(@"
					declare @sm dtId
					set @sm = {1}
					if @sm = 0
					 set @sm = -1;

					with YearTurnover (AccountId, SumDebit, SumCredit) as
					(
						select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
						from accMonthTrnDC
						group by AccountId
					),
					ThisAccountCorrections (AccountId, CrcAmount) as
					(
						select AccountId, sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by AccountId
					),
					OtherAccountCorrections (AccountId, CrcAmount) as
					(
						select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by CrcCrsAccountId
					),
					Turnovers(Id, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime) as
					(
						select T1.Id, 
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
							isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
						from Accounts T1 
							left join YearTurnover T2 on T1.Id = T2.AccountId
							left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
							left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
					),
					Q (AccountId, MonthId, DC) as
					(
						select AccountId, MonthId, isnull(Debit, 0) + isnull(Credit, 0)
						from AccMonthTrnDC
					),
					SlsIncExpAll (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
					(
						select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
							isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
						from (select AccountId, MonthId, DC from Q) X 
							pivot (min(DC) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
					),
					SlsIncRmnSums(RmnClnSum, RmnCrrSum) as
					(
						select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
						from Turnovers T1
							join Accounts T2 on T1.Id = T2.Id
						where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
					),
					SlsOtherRmnSums(RmnClnSum, RmnCrrSum) as
					(
						select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
						from Turnovers T1
							join Accounts T2 on T1.Id = T2.Id
						where T2.BlnProfitId = {0}
					),
					Remaining(RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent) as
					(
						select T3.RmnClnSum, T3.RmnCrrSum, case T4.RmnClnSum when 0 then 0 else T3.RmnClnSum / T4.RmnClnSum end,
							case T4.RmnCrrSum when 0 then 0 else T3.RmnCrrSum / T4.RmnCrrSum end
						from SlsOtherRmnSums T3
							cross join SlsIncRmnSums T4
					),
					SlsIncSums(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12) as	-- pirma eilute
					(
						select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12]),
							case sum([1]) when 0 then 0 else 1 end, case sum([2]) when 0 then 0 else 1 end, case sum([3]) when 0 then 0 else 1 end,
							case sum([4]) when 0 then 0 else 1 end, case sum([5]) when 0 then 0 else 1 end, case sum([6]) when 0 then 0 else 1 end,
							case sum([7]) when 0 then 0 else 1 end, case sum([8]) when 0 then 0 else 1 end, case sum([9]) when 0 then 0 else 1 end,
							case sum([10]) when 0 then 0 else 1 end, case sum([11]) when 0 then 0 else 1 end, case sum([12]) when 0 then 0 else 1 end
						from SlsIncExpAll T1
							join Accounts T2 on T1.AccountId = T2.Id
						where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
					),
					SlsOthers(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12) as
					(
						select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12])
						from SlsIncExpAll T1
							join Accounts T2 on T1.AccountId = T2.Id
						where T2.BlnProfitId = {0}
					),
					SlsOthersSums 
					(
						M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12,
						P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
						RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
					) as -- visos kitos eilutes
					(
						select T1.M1, T1.M2, T1.M3, T1.M4, T1.M5, T1.M6, T1.M7, T1.M8, T1.M9, T1.M10, T1.M11, T1.M12,
							case T2.M1 when 0 then 0 else T1.M1 / -T2.M1 end, case T2.M2 when 0 then 0 else T1.M2 / -T2.M2 end, 
							case T2.M3 when 0 then 0 else T1.M3 / -T2.M3 end, case T2.M4 when 0 then 0 else T1.M4 / -T2.M4 end, 
							case T2.M5 when 0 then 0 else T1.M5 / -T2.M5 end, case T2.M6 when 0 then 0 else T1.M6 / -T2.M6 end, 
							case T2.M7 when 0 then 0 else T1.M7 / -T2.M7 end, case T2.M8 when 0 then 0 else T1.M8 / -T2.M8 end, 
							case T2.M9 when 0 then 0 else T1.M9 / -T2.M9 end, case T2.M10 when 0 then 0 else T1.M10 / -T2.M10 end, 
							case T2.M11 when 0 then 0 else T1.M11 / -T2.M11 end, case T2.M12 when 0 then 0 else T1.M12 / -T2.M12 end,
							RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
						from SlsOthers T1
							cross join SlsIncSums T2
							cross join Remaining
					),
					QEnd
					(
						M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
						RmnAftClient, RmnAftCrorections, RmnAftClientPercent, RmnAftCrorectionsPercent
					) as
					(
						select @sm * M1, @sm * M2, @sm * M3, @sm * M4, @sm * M5, @sm * M6, @sm * M7, @sm * M8, @sm * M9, @sm * M10, @sm * M11, @sm * M12,
								@sm * P1, @sm * P2, @sm * P3, @sm * P4, @sm * P5, @sm * P6, @sm * P7, @sm * P8, @sm * P9, @sm * P10, @sm * P11, @sm * P12,
								@sm * RmnAftCln, @sm * RmnAftCrr, RmnClnPercent, RmnCrrPercent
						from SlsOthersSums
					)
					select *
					from QEnd
				", blnProfitId, debit);
    }

    /// <summary>
    /// This is the same shape as the item footer, but it covers the combined sales cost, sales
    /// expense and administrative expense lines, with no sign multiplier.
    /// </summary>
    string SQLMainFooter()
    {
        // The three cost lines are matched through an exists on Settings, so each account is
        // counted once even when more than one Settings column names its line. As in the item
        // footer, a cost of 300 against sales of -1000 gives a month share of 0.3. The final
        // select renames the columns to the aliases that rptMain_ItemDataBound reads.
        return @"
				with YearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				ThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				OtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				Turnovers(Id, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime) as
				(
					select T1.Id, 
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				Q (AccountId, MonthId, DC) as
				(
					select AccountId, MonthId, isnull(Debit, 0) + isnull(Credit, 0)
					from AccMonthTrnDC
				),
				SlsIncExpAll (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
						isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
					from (select AccountId, MonthId, DC from Q) X 
						pivot (min(DC) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				SlsIncRmnSums(RmnClnSum, RmnCrrSum) as
				(
					select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
					from Turnovers T1
						join Accounts T2 on T1.Id = T2.Id
					where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
				),
				SlsOtherRmnSums(RmnClnSum, RmnCrrSum) as
				(
					select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
					from Turnovers T1
						join Accounts T2 on T1.Id = T2.Id
					where exists
					(
						select *
						from Settings
						where SlsCstBlnProfitId = T2.BlnProfitId
							or SlsExpBlnProfitId = T2.BlnProfitId
							or AdmExpBlnProfitId = T2.BlnProfitId
					)
				),
				Remaining(RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent) as
				(
					select T3.RmnClnSum, T3.RmnCrrSum, case T4.RmnClnSum when 0 then 0 else T3.RmnClnSum / T4.RmnClnSum end,
						case T4.RmnCrrSum when 0 then 0 else T3.RmnCrrSum / T4.RmnCrrSum end
					from SlsOtherRmnSums T3
						cross join SlsIncRmnSums T4
				),
				SlsIncSums(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12) as	-- pirma eilute
				(
					select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12]),
						case sum([1]) when 0 then 0 else 1 end, case sum([2]) when 0 then 0 else 1 end, case sum([3]) when 0 then 0 else 1 end,
						case sum([4]) when 0 then 0 else 1 end, case sum([5]) when 0 then 0 else 1 end, case sum([6]) when 0 then 0 else 1 end,
						case sum([7]) when 0 then 0 else 1 end, case sum([8]) when 0 then 0 else 1 end, case sum([9]) when 0 then 0 else 1 end,
						case sum([10]) when 0 then 0 else 1 end, case sum([11]) when 0 then 0 else 1 end, case sum([12]) when 0 then 0 else 1 end
					from SlsIncExpAll T1
						join Accounts T2 on T1.AccountId = T2.Id
					where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
				),
				SlsOthers(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12) as
				(
					select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12])
					from SlsIncExpAll T1
						join Accounts T2 on T1.AccountId = T2.Id
					where exists
					(
						select *
						from Settings
						where SlsCstBlnProfitId = T2.BlnProfitId
							or SlsExpBlnProfitId = T2.BlnProfitId
							or AdmExpBlnProfitId = T2.BlnProfitId
					)
				),
				SlsOthersSums 
				(
					M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12,
					P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
					RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
				) as -- visos kitos eilutes
				(
					select T1.M1, T1.M2, T1.M3, T1.M4, T1.M5, T1.M6, T1.M7, T1.M8, T1.M9, T1.M10, T1.M11, T1.M12,
						case T2.M1 when 0 then 0 else T1.M1 / -T2.M1 end, case T2.M2 when 0 then 0 else T1.M2 / -T2.M2 end, 
						case T2.M3 when 0 then 0 else T1.M3 / -T2.M3 end, case T2.M4 when 0 then 0 else T1.M4 / -T2.M4 end, 
						case T2.M5 when 0 then 0 else T1.M5 / -T2.M5 end, case T2.M6 when 0 then 0 else T1.M6 / -T2.M6 end, 
						case T2.M7 when 0 then 0 else T1.M7 / -T2.M7 end, case T2.M8 when 0 then 0 else T1.M8 / -T2.M8 end, 
						case T2.M9 when 0 then 0 else T1.M9 / -T2.M9 end, case T2.M10 when 0 then 0 else T1.M10 / -T2.M10 end, 
						case T2.M11 when 0 then 0 else T1.M11 / -T2.M11 end, case T2.M12 when 0 then 0 else T1.M12 / -T2.M12 end,
						RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
					from SlsOthers T1
						cross join SlsIncSums T2
						cross join Remaining
				)
				select M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
					RmnAftCln RmnAftClient, RmnAftCrr RmnAftCrorections, RmnClnPercent RmnAftClientPercent, RmnCrrPercent RmnAftCrorectionsPercent
				from SlsOthersSums
			";
    }
    /// <summary>
    /// This gives sales minus all cost lines. For example, a sales sum of -1000 and a cost of 300
    /// give -(-1000) - 300 = 700, with a share of 700 / 1000 = 0.7. A zero sales figure gives a
    /// share of 0.
    /// </summary>
    string SQLMainFooter2()
    {
        // Remaining negates the sales balance before subtracting the costs, in the same way as the
        // month columns. For example, a sales balance of -5000 and costs of 1200 give 3800, with a
        // share of 3800 / 5000 = 0.76. Page_Load reads this row as the sales line for EBIT through
        // the M columns and the two balance aliases, and rptMain_ItemDataBound shows it in the
        // second footer label set.
        return @"
				with YearTurnover (AccountId, SumDebit, SumCredit) as
				(
					select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
					from accMonthTrnDC
					group by AccountId
				),
				ThisAccountCorrections (AccountId, CrcAmount) as
				(
					select AccountId, sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by AccountId
				),
				OtherAccountCorrections (AccountId, CrcAmount) as
				(
					select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
					from AccAnlData
					group by CrcCrsAccountId
				),
				Turnovers(Id, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime) as
				(
					select T1.Id, 
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
						isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)
					from Accounts T1 
						left join YearTurnover T2 on T1.Id = T2.AccountId
						left join ThisAccountCorrections T3  on T1.Id = T3.AccountId
						left join OtherAccountCorrections T4 on T1.Id = T4.AccountId
				),
				Q (AccountId, MonthId, DC) as
				(
					select AccountId, MonthId, isnull(Debit, 0) + isnull(Credit, 0)
					from AccMonthTrnDC
				),
				SlsIncExpAll (AccountId, [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12]) as
				(
					select AccountId, isnull([1], 0), isnull([2], 0), isnull([3], 0), isnull([4], 0), isnull([5], 0), isnull([6], 0), isnull([7], 0),
						isnull([8], 0), isnull([9], 0), isnull([10], 0), isnull([11], 0), isnull([12], 0)
					from (select AccountId, MonthId, DC from Q) X 
						pivot (min(DC) for MonthId in ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12])) T
				),
				SlsIncRmnSums(RmnClnSum, RmnCrrSum) as
				(
					select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
					from Turnovers T1
						join Accounts T2 on T1.Id = T2.Id
					where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
				),
				SlsOtherRmnSums(RmnClnSum, RmnCrrSum) as
				(
					select sum(T1.RmnAftClnCrrAdtTime), sum(T1.RmnAftCrrAdtTime)
					from Turnovers T1
						join Accounts T2 on T1.Id = T2.Id
					where exists
					(
						select *
						from Settings
						where SlsCstBlnProfitId = T2.BlnProfitId
							or SlsExpBlnProfitId = T2.BlnProfitId
							or AdmExpBlnProfitId = T2.BlnProfitId
					)
				),
				Remaining(RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent) as
				(
					select (-T4.RmnClnSum - T3.RmnClnSum), (-T4.RmnCrrSum - T3.RmnCrrSum), 
						case T4.RmnClnSum when 0 then 0 else (-T4.RmnClnSum - T3.RmnClnSum) / (-T4.RmnClnSum) end,
						case T4.RmnCrrSum when 0 then 0 else (-T4.RmnCrrSum - T3.RmnCrrSum) / (-T4.RmnCrrSum) end
					from SlsOtherRmnSums T3
						cross join SlsIncRmnSums T4
				),
				SlsIncSums(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12) as	-- pirma eilute
				(
					select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12]),
						case sum([1]) when 0 then 0 else 1 end, case sum([2]) when 0 then 0 else 1 end, case sum([3]) when 0 then 0 else 1 end,
						case sum([4]) when 0 then 0 else 1 end, case sum([5]) when 0 then 0 else 1 end, case sum([6]) when 0 then 0 else 1 end,
						case sum([7]) when 0 then 0 else 1 end, case sum([8]) when 0 then 0 else 1 end, case sum([9]) when 0 then 0 else 1 end,
						case sum([10]) when 0 then 0 else 1 end, case sum([11]) when 0 then 0 else 1 end, case sum([12]) when 0 then 0 else 1 end
					from SlsIncExpAll T1
						join Accounts T2 on T1.AccountId = T2.Id
					where T2.BlnProfitId  in (select SlsIncBlnProfitId from Settings)
				),
				SlsOthers(M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12) as
				(
					select sum([1]), sum([2]), sum([3]), sum([4]), sum([5]), sum([6]), sum([7]), sum([8]), sum([9]), sum([10]), sum([11]), sum([12])
					from SlsIncExpAll T1
						join Accounts T2 on T1.AccountId = T2.Id
					where exists
					(
						select *
						from Settings
						where SlsCstBlnProfitId = T2.BlnProfitId
							or SlsExpBlnProfitId = T2.BlnProfitId
							or AdmExpBlnProfitId = T2.BlnProfitId
					)
				),
				SlsOthersSums 
				(
					M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12,
					P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
					RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
				) as -- visos kitos eilutes
				(
					select -T2.M1 - T1.M1, -T2.M2 - T1.M2, -T2.M3 - T1.M3, -T2.M4 - T1.M4, -T2.M5 - T1.M5, -T2.M6 - T1.M6, -T2.M7 - T1.M7, -T2.M8 - T1.M8, -T2.M9 - T1.M9,
						-T2.M10 - T1.M10, -T2.M11 - T1.M11, -T2.M12 - T1.M12,
						case T2.M1 when 0 then 0 else (-T2.M1 - T1.M1) / -T2.M1 end, case T2.M2 when 0 then 0 else (-T2.M2 - T1.M2) / -T2.M2 end, 
						case T2.M3 when 0 then 0 else (-T2.M3 - T1.M3) / -T2.M3 end, case T2.M4 when 0 then 0 else (-T2.M4 - T1.M4) / -T2.M4 end, 
						case T2.M5 when 0 then 0 else (-T2.M5 - T1.M5) / -T2.M5 end, case T2.M6 when 0 then 0 else (-T2.M6 - T1.M6) / -T2.M6 end, 
						case T2.M7 when 0 then 0 else (-T2.M7 - T1.M7) / -T2.M7 end, case T2.M8 when 0 then 0 else (-T2.M8 - T1.M8) / -T2.M8 end, 
						case T2.M9 when 0 then 0 else (-T2.M9 - T1.M9) / -T2.M9 end, case T2.M10 when 0 then 0 else (-T2.M10 - T1.M10) / -T2.M10 end, 
						case T2.M11 when 0 then 0 else (-T2.M11 - T1.M11) / -T2.M11 end, case T2.M12 when 0 then 0 else (-T2.M12 - T1.M12) / -T2.M12 end,
						RmnAftCln, RmnAftCrr, RmnClnPercent, RmnCrrPercent
					from SlsOthers T1
						cross join SlsIncSums T2
						cross join Remaining
				)
				select M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12,
					RmnAftCln RmnAftClient, RmnAftCrr RmnAftCrorections, RmnClnPercent RmnAftClientPercent, RmnCrrPercent RmnAftCrorectionsPercent
				from SlsOthersSums
			";
    }

    #endregion

    #endregion
}
