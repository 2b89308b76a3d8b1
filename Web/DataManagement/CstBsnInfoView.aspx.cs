/*
 * Lists CstBsnInfo rows as an expandable tree and deletes rows on request. The set of expanded
 * nodes lives in the session under treeSessionKey and decides, through SqlMain, which child rows
 * the query returns. The page exposes that set, its repeater and its data source through
 * IExpandablePage. Page_Load must set the key before ExpandedNodes is read.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Expander;
using LantaVio;
using Torbeto.Domain;

public partial class DataManagement_CstBsnInfoView : DtMngPage, IExpandablePage
{
    private string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree CstBsnInfoView";
        // The error cell is hidden on every request and shown again only by a failed delete.
        tdError.Visible = false;

        if (!IsPostBack)
        {
            // A fresh visit clears the stored expansion before the query is built from it.
            ExpandedNodes.RemoveAll();
            dtSrcCstBsnInfo.SetSql(SqlMain());
        }
    }

    // Naikinti
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));
            // The SQL is rebuilt and the repeater rebound so the list shows the state after the
            // deletion.
            dtSrcCstBsnInfo.SetSql(SqlMain());
            rCstBsnInfo.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    // SQL
    private string SQLDelete(string id)
    {
        // An id that does not parse as a whole number is passed to the procedure as null.
        long number;
        return string.Format("execute spCstBsnInfoDel {0}",
            long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number.ToString(CultureInfo.InvariantCulture) : "null");
    }

    public string SqlMain()
    {
        string filter = "";

        // The filter sits in the recursive branch only, so root rows are always listed. When all
        // nodes are expanded no filter is added; expanded ids keep only the children of those ids;
        // with none expanded, "where 1 = 2" returns no child rows.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList = ExpandedNodes.IdList;

            if (idList != "")
            {
                filter = DomainHelpers.Arguments(" where T1.ParentId in ({0})", idList);
            }
            else
            {
                filter = " where 1 = 2";
            }
        }

        // Sort pads each No to three digits and joins the levels with ".", so root 5 with child 12
        // gives Sort 005.012 and ReqNo 5.12, keeping numeric order within a level.
        return DomainHelpers.Arguments(@"
            with CstBsnInfoTree (Id, ParentId, ReqNo, No, [Group], Description, Memorandum, Indent, Level, Sort)
            as
            (	
	            select Id, ParentId, convert(varchar(max), No) as ReqNo, No, [Group], Description, Memorandum,  0 Indent, 0 as Level, 
	            convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	            from CstBsnInfo
	            where ParentId is null

	            union all

	            select T1.Id, T1.ParentId, convert(varchar(max), T2.ReqNo) + '.' + convert(varchar(max), T1.No), T1.No, T1.[Group], T1.Description,T1.Memorandum, 0 Indent, T2.Level + 1,
	            convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	            from CstBsnInfo as T1
		            inner join CstBsnInfoTree as T2 on T2.Id = T1.ParentId
                {0}
            )
            select Id, ParentId, ReqNo, No, [Group], Description, Memorandum, Indent
            from CstBsnInfoTree
            order by Sort
            ", filter);
    }

    #region IExpandablePage members

    public Tree ExpandedNodes
    {
        get
        {
            // The tree is created on first use and kept in the session, so the expansion survives
            // postbacks of this page.
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return rCstBsnInfo; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcCstBsnInfo; }
    }

    #endregion

}
