/*
 * Shows the SgnDstEvaluations tree in a repeater with dotted numbering and deletes a row through a
 * stored procedure. Page_Load resets the Session-held Tree on the first load and sets the query.
 * SqlMain reads that tree to decide which children to walk, and DeleteClicked rebuilds and rebinds
 * the grid after a delete.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using Expander;
using Torbeto.Domain;

public partial class DataManagement_SgnDstEvaluationsView : DtMngPage, IExpandablePage
{
    string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree SgnDstEvaluationsView";
        // Slepiam klaidos pranešimą
        tdError.Visible = false;

        if (!IsPostBack)
        {
            //Inicializuojam medžio būseną
            ExpandedNodes.RemoveAll();
            dtSrcSgnDstEvaluations.SetSql(SqlMain());
        }
    }

    //Salinam įrašą
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The Id comes from CommandArgument. SQLDelete parses it with int.Parse, so
            // non-numeric text throws and the catch shows it in tdError.
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            dtSrcSgnDstEvaluations.SetSql(SqlMain());
            rSgnDstEvaluations.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLDelete(string id)
    {
        return string.Format("execute spSgnDstEvaluationsDel {0}", int.Parse(id));
    }

    //Pagrindinis sql rodomas puslapyje
    public string SqlMain()
    {
        string filter = "";

        // When the tree is fully expanded there is no filter. Otherwise only children of expanded
        // Ids are walked, and with none expanded only the roots remain.
        if (!ExpandedNodes.AllExpanded)
        {
            string ids = ExpandedNodes.IdList;
            if (ids != "")
                filter = DomainHelpers.Arguments(" where T1.ParentId in ({0})", ids);
            else
                filter = " where 1 = 2";
        }

        // ReqNo chains numbers with dots, so 2 with child 5 gives 2.5. Sort pads each number to
        // three digits, so 2.10 follows 2.9. Unlike the other tree queries, [Group] is read from
        // the table instead of being counted from children.
        return DomainHelpers.Arguments(@"
               with SgnDstEvaluationsTmp (Id, ParentId, Name, ReqNo, No, [Group], HdrDescription, Description, RskLvlEstimated, Sort)
                as
                (
	                select Id, ParentId, Name, convert(varchar(max), No) as ReqNo, No, [Group], HdrDescription, Description, RskLvlEstimated,
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                from SgnDstEvaluations
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, T1.Name, T2.ReqNo + '.' + convert(varchar(max), T1.No), T1.No, T1.[Group], T1.HdrDescription, T1.Description,
		                T1.RskLvlEstimated, 
		                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from SgnDstEvaluations as T1
		                inner join SgnDstEvaluationsTmp as T2 on T2.Id = T1.ParentId
                    {0}
                )
                select Id, ParentId, Name, ReqNo, No,  [Group], HdrDescription, Description, RskLvlEstimated
                from SgnDstEvaluationsTmp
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
        get { return rSgnDstEvaluations; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcSgnDstEvaluations; }
    }
}
