/*
 * General master page for document pages. On every request it sets a version-based base href,
 * disables caching, titles the page with the TorbetoPage document code and binds the
 * comment/conclusion and reservation grids for the docCode in the query string. On the first
 * request it also fills the header label with the document description. Content pages can hide
 * parts of it or set the header text and grid visibility through its public methods.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using LantaVio;
using Torbeto.Domain;
using System.Data.SqlClient;

public partial class Master_MasterPage : System.Web.UI.MasterPage
{
    #region Constants

    const int roleColNo = 0;
    const int nameColNo = 1;
    const int idColNo = 2;

    const int descriptionColNo = 0;
    const int commentColNo = 1;

    #endregion Constants

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
    }

    /// <summary>
    /// Lets a content page hide the footer panel and the document title.
    /// </summary>
    public void HideOldStuff()
    {
        upFooter.Visible = false;
        this.docTitle.Visible = false;
    }

    #region Events
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // The base href folder is built from the client version with dots turned to underscores,
        // so a version of 2.1.3 gives "TORBETO2_1_3".
        this.baseHref.Attributes["href"] = "TORBETO" + Version.ClientVersion.Replace('.', '_');

        this.Response.Cache.SetCacheability(HttpCacheability.NoCache);

        if(this.Page is LantaVio.TorbetoPage)
        {
            this.Page.Title = "TORBETO - " + (this.Page as LantaVio.TorbetoPage).getDocumentCode();
        }

        // Unlike the accounts master, both grids are rebound on every request, postbacks included,
        // whatever the docCode.
        this.dtSrcDocCmnCnc.SetSql(SQLCmnCnc());
        this.dtSrcDocRsrRmr.SetSql(SQLDocRsrRmr());

        grdCmnCnc.DataBind();
        grdDocRsrRmr.DataBind();

        // The header label is filled on the first request only; a Label keeps its text across
        // postbacks through view state.
        if(!this.IsPostBack)
        {
            bindDocumentTitle();
        }
    }

    protected string getAdtCmpName()
    {
        return Version.UnHashLicence() ?? "(DEMO)";
    }

    /// <summary>
    /// The first header cell spans both columns in place of the removed second one; the header
    /// needs at least two cells.
    /// </summary>
    protected void grdDocRsrRmr_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if(e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells.RemoveAt(1);
            e.Row.Cells[0].ColumnSpan = 2;
        }
    }

    #endregion Events

    #region Public Methods

    public void SetGrdDocRsrRmrVisibility(bool visibility)
    {
        this.grdDocRsrRmr.Visible = visibility;
    }

    /// <summary>
    /// Text set here replaces the description written by bindDocumentTitle when it is called later
    /// in the page cycle.
    /// </summary>
    public void SetHeaderTitle(string text)
    {
        this.lblDocTitle.Text = text;
    }

    public void SetGrdCmnCncVisibility(bool visibility)
    {
        this.grdCmnCnc.Visible = visibility;
    }

    #endregion Public Methods

    #region Private Methods

    protected void lnkBtnLogOut_Click(object sender, EventArgs e)
    {
        FormsAuthentication.SignOut();
        Session.Abandon();
        // ApplicationPath starts with "/", which Substring(1) drops, so an app at "/TORBETO" returns
        // to "%2fTORBETO%2fDefault.aspx".
        Response.Redirect(FormsAuthentication.LoginUrl + string.Format("?ReturnUrl=%2f{0}%2fDefault.aspx", Request.ApplicationPath.Substring(1)));
    }

    /// <summary>
    /// Doubles single quotes so the value fits inside a '...' SQL literal; null stays null.
    /// </summary>
    static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    string SQLFile()
    {
        // Status 0, 1 and 2 map to text; other values give NULL.
        return DomainHelpers.Arguments(@"
				select '{0}' FileName,
					case Status when 0 then 'Ruošiama naudojimui' when 1 then 'Paruošta naudojimui' when 2 then 'Uždaryta' end Status, FileNo
				from Settings
			", DbServer.Main.DatabaseName);
    }

    /// <summary>
    /// Shows the code and name of the working paper the page was opened for.
    /// </summary>
    void bindDocumentTitle()
    {
        var row = DbServer.Main.GetDataRow(SQLDocumentDescription(Page.Request.QueryString["docCode"]));
        // When no Group 0 document matches, the label keeps its existing text.
        if (row != null) lblDocTitle.Text = row["Description"].ToString();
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
    /// Returns a Comment row and a Conclusion row per matching document, each with a label and its
    /// source column name.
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
    /// Returns three rows only for documents with HasRsrRmr = 1.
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
}
