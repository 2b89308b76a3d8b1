/*
 * Master page for the account pages: it renders an account tree, highlights and hides the
 * Turnovers, AnalyticalData and SlcCalculations tabs, and moves between those pages and accounts
 * by redirecting. Page_Load must run first because it sets treeSessionKey, which ExpandedNodes and
 * SqlMain read to find the Session-held set of expanded nodes for the current AdtFieldId. The
 * AdtFields row decides which tabs exist, and a page whose document is missing is sent to
 * Content.aspx. Tab and tree clicks set ExpandNodes to false before redirecting, so the next load
 * keeps the user's expand state instead of expanding everything. SqlMain builds the recursive tree
 * query that the repeater exposed through IExpandablePage binds to.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using LantaVio;
using Torbeto.Domain;
using System.Data.SqlClient;
using Expander;

public partial class Master_AccountsMaster : System.Web.UI.MasterPage, IExpandablePage
{
    #region Constants

    const int roleColNo = 0;
    const int nameColNo = 1;
    const int idColNo = 2;

    const int descriptionColNo = 0;
    const int commentColNo = 1;

    #endregion Constants
   
    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each AdtFieldId gets its own Session key, so expand state is kept per field; this must
        // be set before anything reads ExpandedNodes, including the AddAll just below.
        treeSessionKey = "Tree AccountsMaster" + Request.QueryString["AdtFieldId"];

        // The whole tree is expanded only on a fresh GET with no "back" parameter and ExpandNodes
        // still true; click handlers set ExpandNodes false before redirecting, so that one
        // following load keeps the saved expand state.
        if (this.ExpandNodes && !this.IsPostBack && String.IsNullOrEmpty(Request["back"]))
        {
            this.ExpandedNodes.AddAll();
        }
        // Reset right away so the suppression set by a click lasts for one load only.
        ExpandNodes = true;

        this.Response.Cache.SetCacheability(HttpCacheability.NoCache);

        if (this.Page is LantaVio.TorbetoPage)
        {
            this.Page.Title = "TORBETO - " + (this.Page as LantaVio.TorbetoPage).getDocumentCode();
        }

        // Without an account in the query string, the comment/conclusion and reservation grids are
        // hidden.
        if (String.IsNullOrEmpty(Request.QueryString["AccountId"]))
        {
            this.SetGrdCmnCncVisibility(false);
            this.SetGrdDocRsrRmrVisibility(false);
        }
        else
        { 
            string currentAccountId = Request.QueryString["AccountId"];

            // SqlNumber turns a non-numeric AccountId into the literal null, so the lookup matches
            // no row.
            int? parentId = DbServer.Main.GetDataCell(DomainHelpers.Args("select ParentId from Accounts where id = {0}", SqlNumber(currentAccountId))).ToInt();

            // The grids are filled only when no parent id comes back, as for a top-level account.
            if (!parentId.HasValue)
            {
                this.dtSrcDocCmnCnc.SetSql(SQLCmnCnc());
                this.dtSrcDocRsrRmr.SetSql(SQLDocRsrRmr());

                grdCmnCnc.DataBind();
                grdDocRsrRmr.DataBind();
            }
        }        
        
        // The title and the tree SQL are set on the first request only; postbacks reuse them.
        if (!this.IsPostBack)
        {
            bindDocumentTitle();

            this.dtSrcAccountTree.SetSql(SqlMain());          
        }

        string pageUrl = this.Page.AppRelativeVirtualPath;

        // Each of the three document ids controls one tab; a NULL column means that tab does not
        // exist for this field.
        string SQL = "select AcnTrnDocumentId, AcnAnlDtDocumentId, AcnSlcClcDocumentId from AdtFields where Id = {0}";
        // A missing or non-numeric AdtFieldId becomes "Id = null", which matches no row, so the
        // else branch hides every tab.
        DataTable dt = DbServer.Main.GetDataTable(String.Format(SQL, SqlNumber(Request.QueryString["AdtFieldId"])));

        string reqPath = this.Page.AppRelativeVirtualPath;

        if (dt.Rows.Count > 0)
        {

            // Response.Redirect(url) ends the response, so when the current page belongs to the
            // missing document the visibility lines after it are not reached on that request.
            if (dt.Rows[0]["AcnSlcClcDocumentId"] is DBNull)
            {
                if (reqPath.Contains("SlcCalculations"))
                {
                    this.Page.Response.Redirect("~/Add/Content.aspx");
                }
                SlcCalcStick.Visible = false;
                lbAcnSlcCalculations.Visible = false;
            }

            // The analytical-data document covers both the AnalyticalData and CrossableAccounts
            // pages, and its absence also hides the turnovers stick and link.
            if (dt.Rows[0]["AcnAnlDtDocumentId"] is DBNull)
            {
                if (reqPath.Contains("AnalyticalData") || reqPath.Contains("CrossableAccounts"))
                {
                    this.Page.Response.Redirect("~/Add/Content.aspx");
                }
                AcnTuroversStick.Visible = false;
                lbAcnAnlData.Visible = false;
                lbAcnTurovers.Visible = false;              
            }

            if (dt.Rows[0]["AcnTrnDocumentId"] is DBNull)
            {
                if (reqPath.Contains("Turnovers"))
                {
                    this.Page.Response.Redirect("~/Add/Content.aspx");
                }
                AcnTuroversStick.Visible = false;
                AcnTuroversStick.Visible = false;
            }
        }
        else
        {
            SlcCalcStick.Visible = false;
            AcnTuroversStick.Visible = false;

            lbAcnSlcCalculations.Visible = false;
            lbAcnAnlData.Visible = false;
            lbAcnTurovers.Visible = false;           
        }

        // The current page's tab is marked with topMenuItemChosen; CrossableAccounts counts as the
        // analytical-data tab.
        if (pageUrl.Contains("AnalyticalData") || pageUrl.Contains("CrossableAccounts"))
        {
            lbAcnAnlData.CssClass = "topMenuItemChosen";
        }
        
        if (pageUrl.Contains("SlcCalculations"))
        {
            lbAcnSlcCalculations.CssClass = "topMenuItemChosen";
        }

        if (pageUrl.Contains("Turnovers"))
        {
            lbAcnTurovers.CssClass = "topMenuItemChosen";
        }
    }

    /// <summary>
    /// Tab click: the three pages share one docCode prefix and differ only in the last digit.
    /// Turnovers is n, AnalyticalData is n+1 and SlcCalculations is n+2, so each target digit is
    /// shifted from the current level.
    /// </summary>
    protected void lbAcnTableChange_Click(object sender, EventArgs e)
    {
        ExpandNodes = false;
        String tableName = (sender as LinkButton).CommandArgument;
        string acdFieldId = this.Page.Request.QueryString["adtFieldId"];
        string docCode = this.Request.QueryString["docCode"];
        string accountId = this.Request.QueryString["accountId"];
        string pageUrl = this.Page.AppRelativeVirtualPath;

      //Tam tikro iplaukimo koordinates
        int level = Int32.Parse(docCode.Substring(docCode.Length-1 ,1));
        // Example: on Turnovers with docCode "B31", level is 1 and the prefix is "B3", so clicking
        // AcnSlcCalculations goes to docCode "B33". A null docCode or a non-digit last character
        // throws before this line.
        docCode = docCode.Remove(docCode.Length - 1, 1);

        // jei esame turnovers'e keičiame į AnlDt arba slcCalc
        if (pageUrl.Contains("Turnovers"))
        {
            // Targets are relative URLs, so they resolve in the current page's folder; a
            // CommandArgument that matches no case causes no redirect.
            switch (tableName)
            {
                case "AcnAnlData":
                    this.Page.Response.Redirect("AnalyticalData.aspx"          + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level + 1) + "&accountId=" + accountId); break;
                case "AcnSlcCalculations":
                    this.Page.Response.Redirect("SlcCalculations.aspx"          + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level + 2) + "&accountId=" + accountId); break;
            }
        }

        // jei esame AnlData keičiame turnovers į slcCalc
        if (pageUrl.Contains("AnalyticalData") || pageUrl.Contains("CrossableAccounts"))
        {
            // The "AcnTurvoers" spelling must match the CommandArgument exactly, or the case is
            // not taken.
            switch (tableName)
            {
                case "AcnTurvoers":
                    this.Page.Response.Redirect("Turnovers.aspx"          + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level - 1) + "&accountId=" + accountId); break;
                case "AcnSlcCalculations":
                    this.Page.Response.Redirect("SlcCalculations.aspx"          + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level + 1) + "&accountId=" + accountId); break;
            }            
        }

        // jei esame slcCalc tai priklausomai ar mygtukas anlDt ar trnovers
        if (pageUrl.Contains("SlcCalculations"))
        {
            switch (tableName)
            {
                case "AcnTurvoers":
                    this.Page.Response.Redirect("Turnovers.aspx" + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level - 2) + "&accountId=" + accountId); break;
                case "AcnAnlData":
                    this.Page.Response.Redirect("AnalyticalData.aspx"     + "?adtFieldId=" + acdFieldId + "&docCode=" + docCode + (level - 1) + "&accountId=" + accountId); break;
            }
        }        
    }

    //Festam link'o peradresavima
    protected void lbAccountTreeClicked(object sender, EventArgs e)
    {
        // Tree click: CommandArgument carries the account id and CommandName the account name,
        // which later pages read from Session.
        ExpandNodes = false;
        LinkButton link = sender as LinkButton;
        SelectedAccountId = int.Parse(link.CommandArgument);
        //Festam pageURL
        string adtFieldId = this.Request.QueryString["AdtFieldId"];
        string docCode = this.Request.QueryString["docCode"];
        string accountId = SelectedAccountId.ToString();
        string pageUrl = this.Page.AppRelativeVirtualPath;
        string chainB = "?";

        Session["SelectedAccountName"] = link.CommandName;        

        // A CrossableAccounts page is left for AnalyticalData when a new account is picked.
        if (pageUrl.Contains("CrossableAccounts"))
        {
            pageUrl = "~/Add/AnalyticalData.aspx";
        }

        // Only an empty string skips a part; a missing parameter is null, so it still adds the key
        // with an empty value.
        if (adtFieldId != "")
        {
            chainB = chainB + "adtFieldId=" + adtFieldId;
        }
        if (docCode != "")
        {
            chainB = chainB + "&docCode=" + docCode;
        }
        if (accountId != "")
        {
            chainB = chainB + "&accountId=" + accountId;
        }
        
        // The second argument ends the response right after the redirect.
        Page.Response.Redirect(pageUrl + chainB, true);
    }
    #endregion Events

    #region Properties
    /// <summary>
    /// -1 means no account has been picked on this page's view state.
    /// </summary>
    protected int SelectedAccountId
    {
        get { return (ViewState["SelectedAccountId"] != null ? (int)ViewState["SelectedAccountId"] : -1); }
        set { ViewState["SelectedAccountId"] = value; }
    }
    #endregion Properties

    #region Public Methods

    /// <summary>
    /// True when id equals the AccountId in the query string and nothing was picked here, or when
    /// id equals the picked account. Example: with AccountId=12 and nothing picked, 12 gives true
    /// and 7 gives false. A missing or non-numeric AccountId throws in the first test and is caught
    /// as false, so the second test is then never reached.
    /// </summary>
    public bool IsAccountSelected(int id)
    {
        try
        {
            if (id == int.Parse(Request.QueryString["AccountId"]) && this.SelectedAccountId == -1)
            {
                return true;
            }
            else if (this.SelectedAccountId != -1 && this.SelectedAccountId == id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch
        {

            return false;
        }
    }

    /// <summary>
    /// The second header cell is removed and the first one spans both columns, so the header needs
    /// at least two cells.
    /// </summary>
    protected void grdDocRsrRmr_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if(e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells.RemoveAt(1);            
            e.Row.Cells[0].ColumnSpan = 2;
        }
    }

    public void SetGrdDocRsrRmrVisibility(bool visibility)
    {
        this.grdDocRsrRmr.Visible = visibility;
    }

    public void SetGrdCmnCncVisibility(bool visibility)
    {
        this.grdCmnCnc.Visible = visibility;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Abandoning the Session also drops the tree expand state and the ExpandNodes flag. %2f is an
    /// encoded "/", so the return URL points at the application's Default.aspx.
    /// </summary>
    protected void lnkBtnLogOut_Click(object sender, EventArgs e)
    {
        FormsAuthentication.SignOut();
        Session.Abandon();
        Response.Redirect(FormsAuthentication.LoginUrl + string.Format("?ReturnUrl=%2f{0}%2fDefault.aspx", Request.ApplicationPath.Substring(1)));
    }

    protected string getAdtCmpName()
    {
        // Shows "(DEMO)" when UnHashLicence returns null.
        return Version.UnHashLicence() ?? "(DEMO)";
    }

    /// <summary>
    /// Doubles each single quote so the value fits inside a '...' SQL literal: "a'b" becomes
    /// "a''b". Null stays null.
    /// </summary>
    static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns an integer literal or the SQL word null: "42" gives "42" and "abc" or null gives
    /// "null".
    /// </summary>
    static string SqlNumber(string value)
    {
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "null";
    }

    string SQLAdtData()
    {
        return "select AdtCmpName, ClnCmpName, Task, Year from Settings";
    }

    /// <summary>
    /// Status values 0, 1 and 2 map to text; any other value gives a NULL status because the CASE
    /// has no else.
    /// </summary>
    string SQLFile()
    {
        return DomainHelpers.Arguments(@"
				select '{0}' FileName,
					case Status when 0 then 'Ruošiama naudojimui' when 1 then 'Paruošta naudojimui' when 2 then 'Uždaryta' end Status, FileNo
				from Settings
			", DbServer.Main.DatabaseName);
    }


    /// <summary>
    /// The Settings row carries the company name with OrderBy -1, so it sorts first. Users with
    /// Role 0 sort as 4 and others by their role number. IsOnline is 1 for the user whose Id
    /// matches the connection's user name.
    /// </summary>
    string SQLUsers()
    {
        return DomainHelpers.Arguments(@"
				with T (OrderBy, Property, Value, IsOnline) as
				(
					select 
						case T1.Role when 0 then 4 else role end, T2.Name Property, 
					T1.FllName + ' (' + T1.Id + ')' Value, case when T1.Id = '{0}' then 1 else 0 end IsOnline
				from Users T1
					join vwRoles T2 on T1.Role = T2.Id
				)
				select 'Audito įmonė:' Property, '{1}' Value, 0 IsOnline, -1 OrderBy
				from Settings
				union all
				select Property + ':', Value, IsOnline, OrderBy
				from T
				order by OrderBy
			", DbServer.Main.UserName, getAdtCmpName());
    }

    /// <summary>
    /// The fixed Content row has an empty Sort, so it sorts before the documents. Descriptions are
    /// cut to 40 characters with "..." added, and only Group 0 documents that have a web form and
    /// appear in vwAvlUsrDocuments are listed.
    /// </summary>
    string SQLDocuments()
    {
        return @"
        select '' DocCode, 'Turinys' FormName, 'Content.aspx' FormUrl, '' Sort

        union all

        select T1.DocCode, T1.DocCode + ' - ' +  + left(T1.Description, 40) + case when len(T1.Description) > 40 then '...' else '' end, T1.WebFrmFlName,
	        T1.Sort
        from vwAllDocuments T1
	        join vwAvlUsrDocuments T2 on T2.DocumentId = T1.Id
        where T1.WebFrmFlName is not null
	        and T1.[Group] = 0
        order by Sort
        ";
    }

    /// <summary>
    /// Titles the page with the code and name of the working paper it was opened for.
    /// </summary>
    void bindDocumentTitle()
    {
        var row = DbServer.Main.GetDataRow(SQLDocumentDescription(Page.Request.QueryString["docCode"]));
        // When no Group 0 document matches, the title set from getDocumentCode in Page_Load stays.
        if (row != null) Page.Title = "TORBETO - " + row["Description"];
    }

    string SQLDocumentDescription(string docCode)
    {
        return string.Format(@"
                    select DocCode + ' ' + Description Description
                    from vwAllDocuments
                    where docCode = '{0}'
                        and [Group] = 0
                ", SqlText(docCode));
    }

    /// <summary>
    /// Returns two rows per matching document, Comment and Conclusion, each with a label and the
    /// source column name in ColumName.
    /// </summary>
    string SQLCmnCnc()
    {
        return string.Format(@"
                    SELECT id, Comment as ColumnData, 'Komentaras' as Description, 'Comment' as ColumName
                    FROM vwAllDocuments 
                    WHERE docCode = '{0}'
	                    and Id <> 0

                    UNION ALL 

                    SELECT id, Conclusion, 'Išvada', 'Conclusion' 
                    FROM vwAllDocuments 
                    WHERE docCode = '{0}'
	                    and Id <> 0
                ", SqlText(Page.Request.QueryString["docCode"]));
    }

    /// <summary>
    /// Returns three rows per document only when HasRsrRmr = 1; otherwise the grid has no rows.
    /// </summary>
    string SQLDocRsrRmr()
    {
        return string.Format(@"
                    SELECT id, RsrRmrAdtConclusion as ColumnData, 'Auditoriaus išvadoje' as Description, 'RsrRmrAdtConclusion' as ColumName
                    FROM vwAllDocuments 
                    WHERE docCode = '{0}' 
	                    and HasRsrRmr = 1

                    UNION ALL 

                    SELECT id, RsrRmrAdtReport, 'Audito ataskaitoje', 'RsrRmrAdtReport'
                    FROM vwAllDocuments 
                    WHERE docCode = '{0}'
	                    and HasRsrRmr = 1

                    UNION ALL 

                    SELECT id, RsrRmrLtrDirection, 'Laiške vadovybei', 'RsrRmrLtrDirection' 
                    FROM vwAllDocuments 
                    WHERE docCode = '{0}'
	                    and HasRsrRmr = 1
                ", SqlText(Page.Request.QueryString["docCode"]));
    }

    string SQLHasRsrRmr()
    {
        return string.Format(@"
                    select hasRsrRmr from documents 
                    where docCode = '{0}'
                ", SqlText(Page.Request.QueryString["docCode"]));
    }

    #endregion Private Methods

    #region Expandable
    /// <summary>
    /// Stored under one fixed key, so the flag is shared by all account pages in the session
    /// whatever the AdtFieldId. It reads as true until something sets it.
    /// </summary>
    public bool ExpandNodes
    {
        get
        {
            if (Session["AccountsMaster_ExpandNodes"] == null) { Session["AccountsMaster_ExpandNodes"] = true; }
            return (bool)Session["AccountsMaster_ExpandNodes"];
        }
        set
        {
            Session["AccountsMaster_ExpandNodes"] = value;
        }
    }

    /// <summary>
    /// When not all nodes are expanded, the recursive step adds only children of expanded ids. An
    /// empty list becomes "1 = 2", which leaves just the root accounts.
    /// </summary>
    public string SqlMain()
    {
        string expandCondition = "";
        if (!this.ExpandedNodes.AllExpanded)
        {
            string idList = this.ExpandedNodes.IdList;
            if (idList != "")
                expandCondition = DomainHelpers.Arguments(" where T1.ParentId in ({0})", idList);
            else
                expandCondition = " where 1 = 2";
        }

        // R gathers the field's accounts plus all their ancestors, and the final filter keeps only
        // those branches. Sort pads each code to three digits, so code 7 under 12 gives "012.007"
        // and string order matches numeric order. Group is 1 when the account has any child, and
        // Spacing holds one &nbsp; per level.
        string sql = DomainHelpers.Args(@"
             with R (AccountId) as
					(
						select distinct Id
						from Accounts
						where AdtFieldId = {0}

						union all

						select ParentId
						from Accounts T1
							join R on R.AccountId = T1.Id

					),
					AccountTree(Id, ParentId, FllCode, Name, Accumulative, AdtFieldId, Level, Sort) as
					(
						select Id, ParentId,
                        convert(varchar(max), Code), No + ' - ' + Name, Accumulative, AdtFieldId, 0,
							convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), Code))) + convert(varchar (100), Code))
						from Accounts
						where ParentId is null

						union all

						select T1.Id, T1.ParentId,
                            convert(varchar(max), T2.FllCode + '.' + T1.Code), T1.No + ' - ' + T1.Name, T1.Accumulative, T1.AdtFieldId, T2.Level +1,
							convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.Code))) + convert(varchar (100), T1.Code))
						from Accounts T1
							join AccountTree T2 on T1.ParentId = T2.Id
                        {1}
					)
					select Id, ParentId,
					(select cast(sign(count(Id)) as bit)  from Accounts where AccountTree.Id=ParentId) as [Group],
					 FllCode, left(Name, 60) + case when len(Name) > 60 then '...' else '' end Name, Accumulative, AdtFieldId, replicate('&nbsp;', Level) Spacing
					from AccountTree
					where Id in (select * from R)
					order by Sort   
            ", SqlNumber(this.Request.QueryString["AdtFieldId"]), expandCondition);
        return sql;
    }
    #endregion

    /// <summary>
    /// Set only in Page_Load and used as the Session key by ExpandedNodes.
    /// </summary>
    private string treeSessionKey;

    /// <summary>
    /// Created on first read and kept in Session, so it survives redirects between the account
    /// pages of the same AdtFieldId.
    /// </summary>
    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();
            return Session[treeSessionKey] as Tree;
        }
    }

    #region IExpandablePage Members


    /// <summary>
    /// Hands the tree repeater and its data source to code that works on any IExpandablePage.
    /// </summary>
    public Repeater MainRepeater
    {
        get { return this.rptAccountTree; }
    }

    public SqlDataSource MainDataSource
    {
        get { return this.dtSrcAccountTree; }
    }

    #endregion
}
