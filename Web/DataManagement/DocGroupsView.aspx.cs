/*
 * Shows the DocGroups tree in a repeater with dotted numbering and lets a row be deleted through a
 * stored procedure. Page_Load resets the Session-held Tree on the first load and sets the query.
 * SqlMain reads that tree to limit which children are walked, and DeleteClicked rebuilds and
 * rebinds the grid after a delete.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using Expander;
using Torbeto.Domain;

public partial class DataManagement_DocGroupsView : DtMngPage, IExpandablePage
{
    string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree DocGroupsView";
        // Slepiam klaidos pranešimą
        tdError.Visible = false;

        if (!IsPostBack)
        {
            //Inicializuojam medžio būseną
            ExpandedNodes.RemoveAll();
            dtSrcDocGroups.SetSql(SqlMain());
        }
    }

    //Salinam įrašą
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The Id comes from the button's CommandArgument. SQLDelete's int.Parse throws on
            // non-numeric text, and the catch shows that error in tdError.
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            dtSrcDocGroups.SetSql(SqlMain());
            rDocGroups.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLDelete(string id)
    {
        return string.Format("execute spDocGroupsDel {0}", int.Parse(id));
    }

    //Pagrindinis sql rodomas puslapyje
    public string SqlMain()
    {
        string filter = "";

        // When everything is expanded there is no filter. Otherwise only children of the expanded
        // Ids are walked, and with none expanded "where 1 = 2" leaves only the roots.
        if (!ExpandedNodes.AllExpanded)
        {
            string ids = ExpandedNodes.IdList;
            if (ids != "")
                filter = DomainHelpers.Arguments(" where T1.ParentId in ({0})", ids);
            else
                filter = " where 1 = 2";
        }

        // Sort pads each No to three digits: 7 with child 12 gives 007.012, so siblings order
        // numerically. For a No longer than three digits, replicate gets a negative count and
        // returns NULL, which makes Sort NULL. InGroup counts a row's children, but for a root the
        // OR makes every DocGroups row count.
        return DomainHelpers.Arguments(@"
               with DocGroupsTmp (Id, ParentId, ReqNo, No, Description, Sort)
            as
            (
	            select Id, ParentId, convert(varchar(max), No) as ReqNo, No, Description,
		            convert(varchar (100), replicate('0', 3 - len(convert(varchar(100), No))) + convert(varchar (100), No)) as Sort
	            from DocGroups
	            where ParentId is null

	            union all
            	
	            select T1.Id, T1.ParentId, convert(varchar(max),T2.ReqNo) + '.' + convert(varchar(max),T1.No), T1.No, T1.Description,
		            convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	            from DocGroups as T1
		            inner join DocGroupsTmp as T2 on T2.Id = T1.ParentId
                {0}
            )
            select Id, ParentId,
             (select cast(sign(count(Id)) as bit) from DocGroups where DocGroupsTmp.Id=ParentId) as [Group],
            ReqNo, No, Description,
            (select count(*) from DocGroups where DocGroupsTmp.Id = DocGroups.ParentId or DocGroupsTmp.ParentId is null  ) as InGroup
            from DocGroupsTmp
            order by Sort 
            ", filter);
    }

    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return rDocGroups; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcDocGroups; }
    }
}
