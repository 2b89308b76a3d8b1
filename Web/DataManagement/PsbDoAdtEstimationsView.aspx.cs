/*
 * Shows the PsbDoAdtEstimations hierarchy as an expandable tree and deletes rows from it. The set
 * of expanded nodes lives in a session Tree stored under treeSessionKey and is cleared on the
 * first request. SqlMain uses that set to limit the recursive query to children of expanded nodes,
 * unless every node is expanded. DeleteClicked runs a delete procedure, then rebuilds the SQL and
 * rebinds the repeater. ExpandedNodes, MainRepeater and MainDataSource expose this state for
 * IExpandablePage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Expander;

using Torbeto.Domain;
using LantaVio;
using LantaVio.Extenders;

public partial class DataManagement_PsbDoAdtEstimationsView : DtMngPage, Expander.IExpandablePage
{
    private string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Must be set before ExpandedNodes is read, because its getter uses this key.
        treeSessionKey = "Tree PsbDoAdtEstimationsView";

        tdError.Visible = false;

        if (!IsPostBack)
        {
            // A fresh visit starts collapsed and shows root rows only.
            ExpandedNodes.RemoveAll();
            dtSrcPsbDoAdtEstimations.SetSql(SqlMain());
        }
    }

    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            dtSrcPsbDoAdtEstimations.SetSql(SqlMain());
            rPsbDoAdtEstimations.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLDelete(string id)
    {
        return string.Format(@"execute spPsbDoAdtEstimationsDel '{0}'", (id ?? "").Replace("'", "''"));
    }

    public string SqlMain()
    {
        string filter = "";

        // The filter goes into the recursive member only, so roots are always listed and a child
        // appears only under an expanded parent. With nothing expanded, 1 = 2 stops the recursion
        // at the roots.
        if (!ExpandedNodes.AllExpanded)
        {
            string nodelist = ExpandedNodes.IdList;

            if (nodelist != "")
                filter = " where T1.ParentId in ({0})".Arguments(nodelist);
            else
                filter = " where 1 = 2";
        }

        string str = @"
            
            with PsbDoAdtEstimationsTmp (Id, ParentId, No, [Group], Description, Memorandum, ReqNo, Sort)
            as
            (
	            select Id, ParentId, No, [Group], Description, Memorandum, convert(varchar(max), No) as ReqNo,
	            convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	            from PsbDoAdtEstimations
	            where ParentId is null
            	
	            union all

	            select T1.Id, T1.ParentId, T1.No, T1.[Group], T1.Description, T1.Memorandum, T2.ReqNo + '.' + convert(varchar(max), T1.No) as ReqNo, 
	            convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	            from PsbDoAdtEstimations as T1
		            inner join PsbDoAdtEstimationsTmp as T2 on T2.Id = T1.ParentId
            	{0}
            )
            select Id, ParentId, No, [Group], Description, ReqNo, Memorandum
            from PsbDoAdtEstimationsTmp
            order by Sort   
            ";

        return str.Arguments(filter);
    }

    public Tree ExpandedNodes
    {
        get
        {
            // Created lazily, so the first reader gets an empty tree that then stays in the
            // session.
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return rPsbDoAdtEstimations; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcPsbDoAdtEstimations; }
    }
}
