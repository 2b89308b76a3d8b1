/*
 * Lets a user upload a semicolon-separated file of account balances, check each row against the
 * Accounts and AccMonthTrnDC tables, show the result per cell, and then write the accepted values
 * back. LoadCsvFile parses the upload into AccountItem objects, each holding an initial balance
 * plus twelve monthly Turnover pairs of Sum values. AnalyzeTORBETOAccounts then marks duplicates,
 * unknown and accumulative accounts, and sums the database already holds. The list lives in
 * Session between postbacks. On each later request the repeaters are rebuilt and their override
 * checkboxes are wired back to the same Sum objects, so ticks change a sum's status before
 * btnImport_Click calls SaveAccountsData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using Torbeto.Domain;
using LantaVio;
using System.Web;
using System.Web.UI.WebControls;



public partial class Add_CrrListAndCollationsImport : AddPage
{
    #region Properties

    /// <summary>
    /// Index into AccountList of the account whose inner repeater is being created; reset to -1 at
    /// the outer header and advanced on each inner item 0.
    /// </summary>
    private int currentAccountIndex;
    /// <summary>
    /// Account numbers that are neither duplicated nor yet matched, kept in step with the accounts
    /// table in AnalyzeTORBETOAccounts and sliced into query batches.
    /// </summary>
    private List<string> listAccountNums;

    /// <summary>
    /// Parsed import held in Session under a key built from the page type's full name, so it
    /// survives postbacks until a new file replaces it or a successful import clears it.
    /// </summary>
    private List<AccountItem> AccountList
    {
        get { return Session[this.GetType().FullName + "AccountList"] as List<AccountItem>; }
        set { Session[this.GetType().FullName + "AccountList"] = value; }
    }

    /// <summary>
    /// Return link after a successful import; it carries the request's docCode, or an empty string
    /// when docCode is missing.
    /// </summary>
    protected string UrlCrrListAndCollation
    {
        get
        {
            string _code = Request["docCode"];
            return "~/add/CrrListAndCollations.aspx?docCode={0}".Arguments(string.IsNullOrEmpty(_code) ? "" : _code);
        }
    }


    #endregion

    /// <summary>
    /// Largest accepted amount; ParseToNumber rejects anything above it as NumberOverflow before a
    /// credit is negated.
    /// </summary>
    private const decimal maxSumDecimal = 9999999999.999m;
    
    #region class AccountItem

    /// <summary>
    /// One imported row: the file's account numbers, the database id, name and accumulative flag
    /// filled in by analysis, and a Turnovers list where index 0 is the initial balance and indexes
    /// 1 to 12 are the months.
    /// </summary>
    protected class AccountItem
    {
        public string AccName { get; set; }

        private AccountStatus accountState;

        public AccountStatus AccountState
        {
            get { return accountState; }
            set { accountState = value; }
        }

        public bool IsAccumulative { get; set; }

        /// <summary>
        /// Write-only shortcut that appends to the turnover list, like Add.
        /// </summary>
        public Turnover NextTurnover
        {
            set { lsPair.Add(value); }
        }

        #region common
        public string CssAccount { get { return GetCss(this.AccountState); } }
        public string ToolTipAccount { get { return GetToolTip(this.AccountState); } }

        /// <summary>
        /// Maps a status to the Lithuanian tooltip shown on the account cell; Correct, Unanlized
        /// and any unlisted state get an empty text.
        /// </summary>
        private static string GetToolTip(AccountStatus enumState)
        {
            if (enumState == AccountStatus.Correct) return "";
            if (enumState == AccountStatus.IsAccumulative) return "Nurodyta TORBETO sąskaita yra suminė.";
            if (enumState == AccountStatus.NotExistInTORBETO) return "Nurodyto TORBETO saskaitos numerio byloje nėra.";
            if (enumState == AccountStatus.DublicateNumber) return "Saskaitos numeris dubliuojasi.";
            if (enumState == AccountStatus.ImportedFailed) return "Įvyko klaida. Sąskaitos duomenys neišsaugoti.";
            return "";
        }

        /// <summary>
        /// Every state other than Correct is highlighted red, including accumulative and unanalyzed
        /// accounts.
        /// </summary>
        private static string GetCss(AccountStatus enumState)
        {
            if (enumState != AccountStatus.Correct) return "markRed";
            return "markNo";
        }

        #endregion

        public string LocalAccNum { get; set; }
        public string CustomerAccNum { get; set; }
        public List<Turnover> Turnovers
        {
            get { return lsPair; }
            set { lsPair = value; }
        }


        public string DbNo { get; set; }
        
        public int AccountId { get; set; }

        public bool IsIntBalance { get; set; }

        public void Add(Turnover pair)
        {
            lsPair.Add(pair);
        }
        private List<Turnover> lsPair = new List<Turnover>();
    }

    /// <summary>
    /// Unanlized is the default and means no database match has been applied yet; analysis moves
    /// each account to one of the other states, and ImportedFailed is set only when saving throws.
    /// </summary>
    protected enum AccountStatus
    {
        Unanlized,
        DublicateNumber,
        NotExistInTORBETO,
        IsAccumulative,
        Correct,
        ImportedFailed
    }

    #endregion

    /// <summary>
    /// Lifecycle of one amount: parse results, then analysis results (NumberAlreadyExist,
    /// DebitOrCredit), then user override, then PendingImport while SQL is queued and
    /// ImportComplete or ImportFailed after execution. DbValue marks sums read from the database.
    /// </summary>
    protected enum SumStatus
    {
        Unanalyzed, IncorrectNumber, NumberNegative, NumberOverflow, 
        DebitOrCredit, NumberAlreadyExist, ReadyToImportOverride, ReadyToImportNew, PendingImport, ImportComplete,
        ImportFailed, DbValue
    }

    protected enum SumType { Debit, Credit}

    #region class Sum

    /// <summary>
    /// One debit or credit amount. Credits are stored negated, so a credit of 50 in the file holds
    /// Value -50, and that signed value is what SqlValue writes.
    /// </summary>
    protected class Sum
    {
        private System.Web.UI.WebControls.CheckBox checkBox;

        /// <summary>
        /// Starts Unanalyzed; the text constructor always replaces it through ParseToNumber.
        /// </summary>
        private SumStatus status = SumStatus.Unanalyzed;
        
        /// <summary>
        /// Parses the file text at once, so Status is already set when the constructor returns.
        /// </summary>
        public Sum(string text, SumType type)
        {
            this.text = text;
            this.type = type;
            this.value = ParseToNumber();
        }


        /// <summary>
        /// Wraps an amount read from the database; it is used only to test for null and never
        /// parsed or saved.
        /// </summary>
        public Sum(decimal? value, SumType type)
        {
            this.value = value;
            this.type = type;
            this.status = SumStatus.DbValue;
        }

        /// <summary>
        /// Ticking the override box turns a new or already stored amount into
        /// ReadyToImportOverride; unticking changes nothing, and other states such as errors stay
        /// as they are.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox.Checked)
                if (status == SumStatus.ReadyToImportNew || status == SumStatus.NumberAlreadyExist)
                    status = SumStatus.ReadyToImportOverride;
        }

        /// <summary>
        /// Called for every request while the repeaters are rebuilt, because each request creates
        /// new checkbox controls while the Sum object persists in Session.
        /// </summary>
        public void SetCheckBox(System.Web.UI.WebControls.CheckBox checkBox)
        {
            this.checkBox = checkBox;
            this.checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
        }

        /// <summary>
        /// Sets status as a side effect and returns null for any rejected text. Blank text skips
        /// TryParse, so it becomes 0 and is ready to import. For example, "120.5" as a debit gives
        /// 120.5, as a credit gives -120.5, and "-3" gives NumberNegative.
        /// </summary>
        private decimal? ParseToNumber()
        {
            decimal result = 0;
            // TryParse uses the current culture, so the decimal separator in the file must match
            // the server culture.
            if (string.IsNullOrEmpty(text) || decimal.TryParse(text, out result))
            {
                if (result > maxSumDecimal)
                {
                    status = SumStatus.NumberOverflow;
                    return null;
                }

                if (result < 0)
                {
                    status = SumStatus.NumberNegative;
                    return null;
                }
                status = SumStatus.ReadyToImportNew;
                // Sign is applied only after the range checks, so both checks see the positive
                // file value.
                if (type == SumType.Debit)
                    return result;
                else
                    return -result;
            }
            else
            {
                status = SumStatus.IncorrectNumber;
                return null;
            }
        }


        #region common
        /// <summary>
        /// Text for the cell's tooltip; override, pending, complete and database states get an
        /// empty text.
        /// </summary>
        public virtual string ToolTip
        {
            get
            {
                if (status == SumStatus.ReadyToImportNew) return "";
                if (status == SumStatus.NumberAlreadyExist) return "Byloje suma jau įrašyta. Pažymėkite \"paukšteliu\", jei norite ją pakeisti naujais importuojamais duomenimis.";
                if (status == SumStatus.IncorrectNumber) return "Nurodyta suma nėra skaičius.";
                if (status == SumStatus.NumberNegative) return "Nurodyta suma nėra teigiamas skaičius.";
                if (status == SumStatus.NumberOverflow) return "Nurodyta suma viršija 10 skaitmenų po kablelio.";
                if (status == SumStatus.DebitOrCredit) return "Debetas arba kreditas turi buti lygus nuliui.";
                if (status == SumStatus.ImportFailed) return "Įrašyti nepavyko.";
                return "";
            }
        }

        /// <summary>
        /// Only new and successfully imported amounts are unmarked; overridden, already existing
        /// and failed amounts are shown red.
        /// </summary>
        public string CssClass
        {
            get { return status == SumStatus.ReadyToImportNew || status == SumStatus.ImportComplete ? "markNo" : "markRed"; }
        }

        /// <summary>
        /// Same rule as IsCorrect: only new or overridden amounts with a parsed value qualify.
        /// </summary>
        private bool ReadyToImport
        {
            get 
            {
                if (status == SumStatus.ReadyToImportNew || status == SumStatus.ReadyToImportOverride) 
                    return Value != null; 
                return false; 
            }
        }
        #endregion


        public SumStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public string Text
        {
            get { return text; }
        }

        public decimal? Value
        {
            get { return value; }
        }

        /// <summary>
        /// Custom format sections are positive;negative;zero, so a debit shows only when
        /// non-negative, and a credit shows only its negated, negative value without the minus
        /// sign. For example, a credit of -50 prints as 50.00, and zero prints 0.00 for both. Value
        /// must not be null.
        /// </summary>
        public string Formated 
        {
            get 
            { 
                if (this.type == SumType.Debit)
                    return string.Format("{0:#,##0.00; ;#,##0.00}", this.Value.Value);
                else
                    return string.Format("{0: ;#,##0.00;#,##0.00}", this.Value.Value);
            }
        }

        public string SqlValue { get { return this.Value.ToSql(); } }


        public bool ExistsInDB { get; set; }
        private string text;
        private SumType type;
        private decimal? value;
        /// <summary>
        /// Decides whether SaveAccountsData writes this monthly amount: it must be new or
        /// overridden and have parsed to a number.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                if (status == SumStatus.ReadyToImportNew || status == SumStatus.ReadyToImportOverride)
                    return Value != null;
                return false;
            }
        }
    }
    #endregion

    #region class Turnover

    /// <summary>
    /// Debit and credit pair for one period; the position in AccountItem.Turnovers, not MonthId, is
    /// used as the month when saving.
    /// </summary>
    protected class Turnover
    {
        public Turnover(string debitText, string creditText)
        {
            this.debit = new Sum(debitText, SumType.Debit);
            this.credit = new Sum(creditText, SumType.Credit);
        }

        public Turnover() { }
        
        public int MonthId { get; set; }

        public int AcountId { get; set; }

        public Sum Debit
        {
            get { return debit; }
            set { debit = value; }
        }

        public Sum Credit
        {
            get { return credit; }
            set { credit = value; }
        }

        /// <summary>
        /// Set by analysis when AccMonthTrnDC already has a row for this account and month; it
        /// switches saving from insert to update.
        /// </summary>
        public bool ExistInDB { get; set; }

        private Sum debit;
        private Sum credit;
    }
    #endregion

    #region class  InitialBalanse
    /// <summary>
    /// Initial balance row: the two amounts exclude each other, so both are flagged DebitOrCredit
    /// when both parsed and both are non-zero. For example, 100 and 0 passes, and 100 and 20 is
    /// flagged. Blank cells parse as 0 and do not trigger it.
    /// </summary>
    protected class InitialBalance : Turnover
    {
        public InitialBalance(string debitText, string creditText)
            : base(debitText, creditText)
        {

            if (this.Debit.Status == SumStatus.ReadyToImportNew && this.Credit.Status == SumStatus.ReadyToImportNew)
            {
                if (this.Debit.Value != null && (this.Debit.Value != 0 || this.Debit.Value == null)
                    && this.Credit.Value != null && (this.Credit.Value != 0 || this.Credit.Value == null))
                {
                    this.Debit.Status = SumStatus.DebitOrCredit;
                    this.Credit.Status = SumStatus.DebitOrCredit;
                }
            }
        }

    }
    #endregion

    #region Event Handeling
    /// <summary>
    /// On a postback without a new upload, the ItemCreated chain must be attached before view state
    /// recreates the repeater items, so that each checkbox is rewired to its Sum in time for its
    /// CheckedChanged event.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (AccountList != null && AccountList.Count > 0 && !fuCrrAndCllImport.HasFile)
        {
            rptAccDebitCredit.ItemCreated += new RepeaterItemEventHandler(rptAccDebitCredit_ItemCreated);
        }
        
    }
    
    /// <summary>
    /// Hides the master page grids that do not apply to the import and clears any earlier error
    /// text on each request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Master_MasterPage)this.Master).SetGrdDocRsrRmrVisibility(false);
        ((Master_MasterPage)this.Master).SetGrdCmnCncVisibility(false);
        errorMessage.Text = "";
    }
    protected override void OnLoadComplete(EventArgs e)
    {
        this.Title = "TORBETO - " + (this.Page as TorbetoPage).getDocumentCode() + " Importavimas";
        ((Master_MasterPage)this.Master).SetHeaderTitle((this.Page as TorbetoPage).getDocumentCode() + " Importavimas");
        base.OnLoadComplete(e);

    }
    /// <summary>
    /// For each outer account item, hooks the inner month repeater so its checkboxes can be wired;
    /// the header resets the account counter before the first account.
    /// </summary>
    private void rptAccDebitCredit_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            System.Web.UI.WebControls.Repeater rptDebitCredits 
                = (System.Web.UI.WebControls.Repeater)e.Item.FindControl("rptDebitCredits");
            rptDebitCredits.ItemCreated += new RepeaterItemEventHandler(rptDebitCredits_ItemCreated);
        }
        else if (e.Item.ItemType == ListItemType.Header)
        {
            currentAccountIndex = -1;
        }
    }

    /// <summary>
    /// The inner item index restarts at 0 for each account, so seeing 0 means the next account in
    /// AccountList has started. This pairing holds only because items are created in the same order
    /// as AccountList and every account has at least one turnover.
    /// </summary>
    private void rptDebitCredits_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            int itemIndex = e.Item.ItemIndex;
            if(itemIndex == 0)
                currentAccountIndex++;

            // The inner item index equals the turnover position: 0 is the initial balance, 1 to 12
            // are the months.
            Turnover dc = AccountList[currentAccountIndex].Turnovers[itemIndex];
            System.Web.UI.WebControls.CheckBox cbDebitOverride 
                = (System.Web.UI.WebControls.CheckBox)e.Item.FindControl("cbDebitOverride");
            dc.Debit.SetCheckBox(cbDebitOverride);
            System.Web.UI.WebControls.CheckBox cbCreditOverride 
                = (System.Web.UI.WebControls.CheckBox)e.Item.FindControl("cbCreditOverride");
            dc.Credit.SetCheckBox(cbCreditOverride);
        }
    }

    /// <summary>
    /// Binds each account's turnovers to its inner repeater, and fills the header repeater from the
    /// first account's turnovers to get one column header per period.
    /// </summary>
    private void rptAccDebitCredit_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            System.Web.UI.WebControls.Repeater rptDebitCredits 
                = (System.Web.UI.WebControls.Repeater)e.Item.FindControl("rptDebitCredits");
            AccountItem ai = (AccountItem)e.Item.DataItem;
            rptDebitCredits.DataSource = ai.Turnovers;
            rptDebitCredits.DataBind();
        }
        else if (e.Item.ItemType == ListItemType.Header)
        {
            if (AccountList != null && AccountList.Count > 0)
            {
                System.Web.UI.WebControls.Repeater rptDebitCreditHeader 
                    = (System.Web.UI.WebControls.Repeater)e.Item.FindControl("rptDebitCreditHeader");
                rptDebitCreditHeader.DataSource = AccountList[0].Turnovers;
                rptDebitCreditHeader.DataBind();
            }
        }
    }

    /// <summary>
    /// Any parse or validation failure is shown in the error label rather than propagated.
    /// </summary>
    protected void btnAttach_Click(object sender, EventArgs e)
    {
        try
        {
            LoadCsvFile();
        }
        catch (Exception ex)
        {
            errorMessage.Text = ex.Message;
        }
    }

    /// <summary>
    /// Saves the analysed list, clears the Session copy so a return visit starts empty, and leaves
    /// the page; if no list is loaded, an error message is shown instead.
    /// </summary>
    protected void btnImport_Click(object sender, EventArgs e)
    {
        
        try
        {
            if (AccountList != null && AccountList.Count > 0)
            {
                SaveAccountsData(AccountList);
                AccountList = null;
                Response.Redirect(UrlCrrListAndCollation, true);
            }
            else
                throw new Exception("Byla nenuskaityta arba nuskaitytoje byloje nėra duomenų.");
        }
        catch (Exception ex)
        {
            errorMessage.Text = ex.Message;
        }
        
    }

    #endregion

    
    /// <summary>
    /// Attaches ItemDataBound just before binding, since nested binding and header filling happen
    /// only through that handler.
    /// </summary>
    private void BindMainRepeater()
    {
        rptAccDebitCredit.ItemDataBound += new RepeaterItemEventHandler(rptAccDebitCredit_ItemDataBound);
        rptAccDebitCredit.DataSource = AccountList;
        rptAccDebitCredit.DataBind();
    }

    /// <summary>
    /// Checks name, extension and content, replaces AccountList with the parsed rows, enforces the
    /// 800-account limit, then analyses and binds. An empty result is still bound so the repeater
    /// shows no rows.
    /// </summary>
    private void LoadCsvFile()
    {
        if (string.IsNullOrEmpty(this.fuCrrAndCllImport.FileName))
        {
            throw new Exception("Nenurodyta byla.");
        }

        if (System.IO.Path.GetExtension(this.fuCrrAndCllImport.FileName).ToLower() != ".csv")
        {
            throw new Exception( "Netinkamas pasirinktos bylos pavadinimo plėtinys.");
        }

        // The new list is written to Session immediately, so it is already stored before the row
        // limit is checked.
        if (this.fuCrrAndCllImport.HasFile && this.fuCrrAndCllImport.PostedFile.ContentLength > 0)
        {
            AccountList = new List<AccountItem>();
            using (MemoryStream memoryContent = new MemoryStream(fuCrrAndCllImport.FileBytes))
            {
                AccountList = ParseCsv(memoryContent, ';');
            }
        }
        else
            throw new Exception("Byloje nėra duomenų.");


        // OnInit skips this hookup when a file is posted, so it is attached here before binding
        // creates the items.
        rptAccDebitCredit.ItemCreated += new RepeaterItemEventHandler(rptAccDebitCredit_ItemCreated);

        if (AccountList.Count > 800)
            throw new Exception("Maksimalus leidžiamas sąskaitų skaičius byloje yra 800.");

        if (AccountList.Count > 0)
        {
            
            AnalyzeTORBETOAccounts();
            
            BindMainRepeater();
        }
        else
        {
            BindMainRepeater();
            
        }
    }


    /// <summary>
    /// Reads the upload line by line, splitting on the delimiter without quote handling; rows that
    /// AnalyzeAccountDataRow rejects are silently dropped. Any failure is rethrown with a prefix,
    /// and the inner message is appended.
    /// </summary>
    private List<AccountItem> ParseCsv(MemoryStream memoryContent, char delimeter)
    {
        AccountList = new List<AccountItem>();
        try
        {
            using (StreamReader reader = new StreamReader(memoryContent))
            {
                string stStreamRow;
                while ((stStreamRow = reader.ReadLine()) != null)
                {
                    // A field containing the delimiter would shift all later columns, because
                    // quotes are not treated specially.
                    string[] arrayDataRow = stStreamRow.Split(delimeter);
                    AccountItem accountItem = AnalyzeAccountDataRow(arrayDataRow);
                    if (accountItem != null)
                    {
                        AccountList.Add(accountItem);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Analizuojant bylos duomenis įvyko klaida." + ex.Message);
        }
        return AccountList;
    }

    /// <summary>
    /// Columns are: local account number, customer account number, initial debit and credit, then
    /// twelve debit and credit pairs. A row needs at least three fields and a non-empty first
    /// field, otherwise null is returned.
    /// </summary>
    private AccountItem AnalyzeAccountDataRow(string[] dataRow)
    {
        AccountItem account = null;

        if (dataRow != null && dataRow.Length > 2 && !string.IsNullOrEmpty(dataRow[0]))
        {
            account = new AccountItem();
            account.LocalAccNum = dataRow[0];
            account.CustomerAccNum = dataRow[1];

            string debit = "";
            string credit = "";

            // Missing trailing fields become empty strings, which Sum parses as zero, so every
            // accepted account gets exactly 13 turnovers.
            if (2 < dataRow.Length)
            {
                debit = dataRow[2];
                if (3 < dataRow.Length)
                    credit = dataRow[3];
            }

            account.Add(new InitialBalance(debit, credit));

            // The loop runs for i = 4, 6, ..., 26, which is twelve pairs. Month n reads fields
            // 2n+2 and 2n+3, so month 1 uses columns 4 and 5.
            for (int i = 4; i < 3 * 8 + 4; i += 2)
            {
                debit = "";
                credit = "";
                if (i < dataRow.Length)
                {
                    debit = dataRow[i];
                    if ((i + 1) < dataRow.Length)
                        credit = dataRow[i + 1];
                }
                
                account.Add(new Turnover(debit, credit));
            }
        }
        return account;
    }

    /// <summary>
    /// Returns block number currentBlock of size rowsBlockSize. For example, block 2 of 250 gives
    /// items 500 to 749, and a block past the end is empty.
    /// </summary>
    private static IEnumerable<TSource> TakePart<TSource>(IEnumerable<TSource> source, int currentBlock, int rowsBlockSize)
    {
        return source.Skip(currentBlock * rowsBlockSize).Take(rowsBlockSize);
    }

    /// <summary>
    /// Linear fallback that matches table keys to a database number ignoring case and trailing
    /// blanks; it returns null when nothing matches.
    /// </summary>
    private static AccountItem FindAccountByDbNo(Hashtable accounts, string dbNo)
    {
        foreach (DictionaryEntry entry in accounts)
        {
            if (string.Equals(((string)entry.Key).TrimEnd(), dbNo.TrimEnd(), StringComparison.OrdinalIgnoreCase))
                return (AccountItem)entry.Value;
        }
        return null;
    }

    /// <summary>
    /// Works in three stages: mark duplicates, then for each batch of unique numbers load the
    /// account and turnover rows and mark what already exists, and finally mark every account still
    /// Unanlized as absent from the database.
    /// </summary>
    private void AnalyzeTORBETOAccounts()
    {
        Hashtable accounts = new Hashtable();
        Hashtable dublicates = new Hashtable();

        // Sorting replaces the Session list with a new ordered list, so the repeater and the
        // index-based checkbox wiring use this order from now on.
        AccountList = AccountList.OrderBy(a => a.LocalAccNum).ToList();
        listAccountNums = new List<string>();

        foreach (AccountItem account in AccountList)
        {
            // The first copy of a number stays in accounts until a second appears; then both are
            // marked duplicate and the number moves to dublicates, so any third copy is caught by
            // the outer test. For example, A, A, A ends with all three marked duplicate and A
            // absent from the query.
            if (!dublicates.ContainsKey(account.LocalAccNum))
                if (!accounts.ContainsKey(account.LocalAccNum))
                {
                    accounts.Add(account.LocalAccNum, account);
                    listAccountNums.Add(account.LocalAccNum);
                }
                else
                {
                    ((AccountItem)accounts[account.LocalAccNum]).AccountState = AccountStatus.DublicateNumber;
                    account.AccountState = AccountStatus.DublicateNumber;
                    dublicates.Add(account.LocalAccNum, accounts[account.LocalAccNum]);
                    accounts.Remove(account.LocalAccNum);
                    listAccountNums.Remove(account.LocalAccNum);
                }
            else
            {
                account.AccountState = AccountStatus.DublicateNumber;
            }
        }

        // One pass per 250 numbers. For example, 600 accounts gives passes for j = 0, 1 and 2, and
        // zero accounts runs none.
        for (int j = 0, n = accounts.Count; n > 250 * j; ++j)
        {
            // Each number is wrapped in single quotes with embedded quotes doubled before being
            // placed in the IN list.
            IEnumerable<string> acc = TakePart<string>(listAccountNums, j, 250).Select(x => "'{0}'".Arguments(x.Replace("'", "''")));
            
            string batchNo = string.Join(",", acc.ToArray());

            string sql = "select Id, No, Name, Accumulative, IntBalance from Accounts where No in ({0})".Arguments(batchNo);
            
            var result = DbServer.Main.GetDataTable(sql).AsEnumerable().Select(x =>
                new
                {
                    AccName = x["Name"].ToString(),
                    AccountId = x["Id"].ToInt().Value,
                    DbNo = x["No"].ToString(),
                    IsAccumulative = x["Accumulative"].ToBool().Value,
                    IntBalance = x["IntBalance"].ToDecimal()
                });


            // Loads every stored monthly row for the batch's accounts, joined through Accounts on
            // the number.
            sql = "select a.Debit, a.Credit, a.MonthId, a.AccountId from AccMonthTrnDC a " +
                  " inner join Accounts c on a.AccountId=c.Id where c.No in ({0})".Arguments(batchNo); 

            var dbList= DbServer.Main.GetDataTable(sql).AsEnumerable().Select(x =>
                new
                {
                    Debit = new Sum(x["Debit"].ToDecimal(), SumType.Debit),
                    Credit = new Sum(x["Credit"].ToDecimal(), SumType.Credit),
                    MonthId = x["MonthId"].ToInt().Value,
                    AcountId = x["AccountId"].ToInt().Value
                });

                // Materialised once, because it is filtered again for every account in the batch.
                var dbAccounts = dbList.ToList();

                foreach (var account in result)
                {
                    // The lookup is by the number returned from the database, which matches one of
                    // the queried keys, possibly differing in letter case or trailing blanks.
                    AccountItem accountItem = (AccountItem)accounts[account.DbNo] ?? FindAccountByDbNo(accounts, account.DbNo);
                    accountItem.AccountId = account.AccountId;
                    accountItem.AccName = account.AccName;

                // A stored initial balance turns any ready initial debit or credit into
                // NumberAlreadyExist, so it is written only after the user ticks override.
                if (account.IntBalance != null)
                    {
                        Turnover t = accountItem.Turnovers[0];
                        if (t.Credit.Value != null && t.Credit.Status == SumStatus.ReadyToImportNew)
                            accountItem.Turnovers[0].Credit.Status = SumStatus.NumberAlreadyExist;
                        if (t.Debit.Value != null && t.Debit.Status == SumStatus.ReadyToImportNew)
                            accountItem.Turnovers[0].Debit.Status = SumStatus.NumberAlreadyExist;
                    }
                
                    // Only accounts that the database returned get Correct or IsAccumulative;
                    // SaveAccountsData writes Correct accounts only.
                    accountItem.AccountState = account.IsAccumulative ? AccountStatus.IsAccumulative : AccountStatus.Correct;
    
                    foreach (var sum in dbAccounts.Where(x => x.AcountId == account.AccountId))
                    {
                            // The stored MonthId is used directly as the turnover index, so month
                            // values are expected to fall in 1 to 12.
                            Turnover t = accountItem.Turnovers[sum.MonthId];
                            if (t != null)
                            {
                                t.ExistInDB = true;
                                if (sum.Debit.Value != null)
                                    if (t.Debit.Status == SumStatus.ReadyToImportNew)
                                        t.Debit.Status = SumStatus.NumberAlreadyExist;
                                if (sum.Credit.Value != null)
                                    if (t.Credit.Status == SumStatus.ReadyToImportNew)
                                        t.Credit.Status = SumStatus.NumberAlreadyExist;
                            }
                    }
                }
        }


        // Whatever no batch matched, and that is not a duplicate, is reported as missing from the
        // database.
        foreach (AccountItem account in AccountList.Where(a => a.AccountState == AccountStatus.Unanlized))
        {
            account.AccountState = AccountStatus.NotExistInTORBETO;
        }
    }

    
    /// <summary>
    /// Builds SQL for every Correct account, runs it in blocks, then moves every pending sum to
    /// ImportComplete. On any error, all Correct accounts become ImportedFailed and their pending
    /// sums ImportFailed, and the error is rethrown with a prefix.
    /// </summary>
    private void SaveAccountsData(List<AccountItem> accountsList)
    {
        if (accountsList == null || accountsList.Count <= 0)
            return;

        DbServer db = new DbServer();
        db.Connect();

        // Initial balance is a single signed column: a positive debit or a negative credit value
        // goes into IntBalance.
        string updateInitBalanceSql = "update Accounts set IntBalance = {1} where Id = {0}";
        // Placeholders are month, account id, debit value, credit value, debit column, separator
        // and credit column. For example, month 3 with both values gives "(MonthId , AccountId,
        // Debit , Credit) values (3,17,...,...)".
        string insertSql = "insert AccMonthTrnDC (MonthId , AccountId, {4} {5} {6}) values ({0},{1},{2}{5}{3})";
        // Column placeholders end in "=" when the row exists, giving for example "set Debit=... ,
        // Credit=... where MonthId = 3 and AccountId = 17".
        string updateSql = "update AccMonthTrnDC set {4}{2} {5} {6}{3} where MonthId = {0} and AccountId = {1}";

        string debit = "";
        string credit = "";
        string separator = "";

        string commaForDebit = "";
        string commaForCredit = "";

        StringBuilder sbSql = new StringBuilder();
        int count = 0;
        // count is the number of queued statements. It is checked only after a whole account, so
        // one block can exceed 200 by up to one account's statements.
        const int saveBlockSize = 200;
        try
        {
            foreach (AccountItem accountItem in accountsList.Where(a => a.AccountState == AccountStatus.Correct))
            {
                if (accountItem.Turnovers.Count > 0)
                {
                    Turnover initBalance = accountItem.Turnovers[0];

                    // When both initial sums share the same ready state, the debit wins if it is
                    // positive, or if both are zero; otherwise a credit of zero or below is
                    // written. When states differ, only an overridden side is written, so
                    // untouched NumberAlreadyExist values are left as they are.
                    if (initBalance.Debit.Status == SumStatus.ReadyToImportOverride && initBalance.Credit.Status == SumStatus.ReadyToImportOverride ||
                        initBalance.Debit.Status == SumStatus.ReadyToImportNew && initBalance.Credit.Status == SumStatus.ReadyToImportNew)
                    {
                        // For example, debit 0 and credit -40 (a credit of 40 in the file) skips
                        // this branch and writes -40 below, while debit 0 and credit 0 writes 0
                        // here.
                        if (initBalance.Debit.Value != null && (initBalance.Debit.Value > 0 ||
                            (initBalance.Debit.Value == 0 && initBalance.Credit.Value != null && initBalance.Credit.Value == 0)))
                        {
                            sbSql.AppendLine(string.Format(updateInitBalanceSql, accountItem.AccountId, initBalance.Debit.SqlValue));
                            initBalance.Debit.Status = SumStatus.PendingImport;
                            ++count;
                        }
                        else
                        {
                            if (initBalance.Credit.Value != null && (initBalance.Credit.Value <= 0 && initBalance.Credit.Value != null))
                            {
                                sbSql.AppendLine(string.Format(updateInitBalanceSql, accountItem.AccountId, initBalance.Credit.SqlValue));
                                ++count;
                                initBalance.Credit.Status = SumStatus.PendingImport;

                            }
                        }
                    }
                    else
                    {
                        if (initBalance.Debit.Status == SumStatus.ReadyToImportOverride)
                        {
                            sbSql.AppendLine(string.Format(updateInitBalanceSql, accountItem.AccountId, initBalance.Debit.SqlValue));
                            ++count;
                            initBalance.Debit.Status = SumStatus.PendingImport;
                        }
                        else
                        {
                            if (initBalance.Credit.Status == SumStatus.ReadyToImportOverride)
                            {
                                sbSql.AppendLine(string.Format(updateInitBalanceSql, accountItem.AccountId, initBalance.Credit.SqlValue));
                                ++count;
                                initBalance.Credit.Status = SumStatus.PendingImport;
                            }
                        }
                    }
                }
                // Months are saved from position 1 on, and the loop index is written as MonthId.
                for (int i = 1; i < accountItem.Turnovers.Count; ++i)
                {
                    
                    Turnover monthlyTurnover = accountItem.Turnovers[i];

                    debit = "";
                    credit = "";
                    separator = "";
                    commaForDebit = "";
                    commaForCredit = "";

                    // A valid credit is always written. An invalid or unticked credit becomes 0
                    // only for a new row, so an existing stored value is never overwritten unless
                    // the credit is valid.
                    if (monthlyTurnover.Credit.IsCorrect)
                    {
                        credit = monthlyTurnover.Credit.SqlValue;
                        // The column text carries "=" only for updates, so the same variable
                        // serves as the insert column name or the update assignment.
                        commaForCredit = "Credit"+(monthlyTurnover.ExistInDB ? "=" : "");
                        monthlyTurnover.Credit.Status = SumStatus.PendingImport;
                    }
                    else
                    {
                        if (!monthlyTurnover.ExistInDB)
                        {
                            credit = "0";
                            commaForCredit = "Credit";
                            monthlyTurnover.Credit.Status = SumStatus.PendingImport;
                        }
                    }

                    if (monthlyTurnover.Debit.IsCorrect)
                    {
                        debit = monthlyTurnover.Debit.SqlValue;
                        commaForDebit = "Debit"+(monthlyTurnover.ExistInDB ? "=" : "");
                        monthlyTurnover.Debit.Status = SumStatus.PendingImport;
                    }
                    else
                    {
                        if (!monthlyTurnover.ExistInDB)
                        {
                            debit = "0";
                            commaForDebit = "Debit";
                            monthlyTurnover.Debit.Status = SumStatus.PendingImport;
                        }
                    }

                    // Nothing is queued when both sides are empty, which happens only for existing
                    // rows where neither amount qualifies. The separator comma is placed only when
                    // both sides are present.
                    if (!string.IsNullOrEmpty(debit) || !string.IsNullOrEmpty(credit))
                    {
                        if (!monthlyTurnover.ExistInDB)
                        {
                            if (!string.IsNullOrEmpty(debit) && !string.IsNullOrEmpty(credit))
                            {
                                sbSql.AppendLine(string.Format(insertSql, new object[] { i, accountItem.AccountId, debit, credit, commaForDebit, ",", commaForCredit }));
                            }
                            else
                            {
                                sbSql.AppendLine(string.Format(insertSql, new object[] { i, accountItem.AccountId, debit, credit, commaForDebit, "", commaForCredit }));
                            }
                            ++count;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(debit) && !string.IsNullOrEmpty(credit))
                            {
                                sbSql.AppendLine(string.Format(updateSql, new object[] { i, accountItem.AccountId, debit, credit, commaForDebit, ",", commaForCredit }));
                            }
                            else
                            {
                                sbSql.AppendLine(string.Format(updateSql, new object[] { i, accountItem.AccountId, debit, credit, commaForDebit, "", commaForCredit }));
                            }
                            ++count;
                        }
                    }
                }
                // Flushes the queued statements in one Execute call once the block size is
                // reached, then starts a fresh buffer.
                if (count >= saveBlockSize)
                {
                    count = 0;
                    db.Execute(sbSql.ToString());

                    sbSql = new StringBuilder();
                }
            } 
            // Sends whatever is left after the last account.
            if (count > 0)
            {
                db.Execute(sbSql.ToString());
            }
            
            // Status is set to complete only after every block has run without error.
            foreach (AccountItem accountItem in accountsList.Where(a => a.AccountState == AccountStatus.Correct))
            {
                StatusChangeAfterImort(accountItem.Turnovers, SumStatus.ImportComplete);
            }
        }
        catch (Exception ex)
        {
            foreach (AccountItem accountItem in accountsList.Where(a => a.AccountState == AccountStatus.Correct))
            {
                accountItem.AccountState = AccountStatus.ImportedFailed;
                StatusChangeAfterImort(accountItem.Turnovers, SumStatus.ImportFailed);
            }
            throw new Exception("Importuojant byla įvyko klaida." + ex.Message);
        }
    }

    /// <summary>
    /// Moves every PendingImport debit and credit in the list to the given final status; sums in
    /// any other state are left unchanged.
    /// </summary>
    private void StatusChangeAfterImort(List<Turnover> list, SumStatus status)
    {
        foreach (Turnover t in list.Where(x => x.Debit.Status == SumStatus.PendingImport))
        {
            t.Debit.Status = status;
        }

        foreach (Turnover t in list.Where(x => x.Credit.Status == SumStatus.PendingImport))
        {
            t.Credit.Status = status;
        }
    }
}
