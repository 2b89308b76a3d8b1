/*
 * Lists the BlnProfit hierarchy in a repeater whose rows expand on demand, keeping the set of
 * expanded nodes in a Tree held in session. On the first request Page_Load clears that set and
 * gives the data source the query from SqlMain. SqlMain reads the set to decide how far down the
 * recursive query reaches. Deleting a row runs a delete by id, rebuilds the query and rebinds the
 * repeater, and any error is shown in tdError.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;
using Expander;
using Torbeto.Domain;

public partial class DataManagement_BlnProfitView : DtMngPage, IExpandablePage
{
    /// <summary>
    /// Session key under which ExpandedNodes keeps its Tree. Page_Load sets it before anything
    /// reads ExpandedNodes.
    /// </summary>
    private string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree BlnProfitView";
        tdError.Visible = false;

        if (!IsPostBack)
        {
            ExpandedNodes.RemoveAll();
            dtSrcBlnProfit.SetSql(SqlMain());
        }
    }

    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The clicked button's CommandArgument carries the row id.
            string id = (sender as ImageButton).CommandArgument;

            DbServer.Main.Execute(SQLDelete(id));
            dtSrcBlnProfit.SetSql(SqlMain());
            rBlnProfit.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLDelete(string id)
    {
        return string.Format(@"delete from BlnProfit where Id = {0}", "'" + (id ?? "").Replace("'", "''") + "'");
    }


    public string SqlMain() 
    {
        string where = "";

        // When every node is expanded, the recursive member gets no filter and the whole tree
        // comes back. Otherwise only children of expanded parents are joined. An empty id list
        // yields the always-false 1 = 2, which leaves just the root rows.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList = ExpandedNodes.IdList;

            if (idList != "")
            {
                where = DomainHelpers.Arguments(" where T1.ParentId in ({0})", idList);
            }
            else
            {
                where = " where 1 = 2";
            }
        }

        // Each sort key joins Type and 1000 + No * 10 with '$', adding 1 when SortType is 1;
        // children extend the parent's SortTmp, which always uses the form without the added 1.
        // Example: a root with Type 0 and No 3 has SortTmp '0$1030', and its child with No 1 gets
        // '0$1030$1010'. With SortType 0 the root's Sort '0$1030' comes before that child; with
        // SortType 1 it becomes '0$1031' and sorts after all its children. CodeType 0 joins the
        // parent's code and the node's code with a dot. [Group] is 1 when the node has children.
        return DomainHelpers.Arguments(@"
                 with BlnProfitTree(Id, ParentId, SgnLvlGroupId, [Level], Code, Sort, SortTmp)
            as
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
                {0}
            )
            select T1.Id, T1.ParentId,
                (select cast(sign(count(Id)) as bit)  from BlnProfit where T1.Id=ParentId) as [Group],
                T1.Code FllCode, T2.No, T2.Name, T1.Code + ' - ' + T2.Name FllName, 
	            case T2.Type
		            when 0 then 'Turtas'
		            when 1 then 'Nuosavybė'
		            when 2 then 'Pelnas'
	            end Type,
	            case T2.CodeType
		            when 0 then 'Dinaminis'
		            when 1 then 'Statinis' 
	            end CodeType,
	            case T2.SortType
		            when 0 then 'Prieš suminę'
		            when 1 then 'Po suminės' 
	            end SortType, T2.Debit, T2.Accumulative, T2.AdtPrgSmrGroup, T3.Description SgnLvlGrpDescription
            from BlnProfitTree T1
                join BlnProfit T2 on T2.Id = T1.Id
                left join SgnLvlGroups T3 on T3.Id = T1.SgnLvlGroupId
            order by T1.Sort
            ", where);
    }

    public Tree ExpandedNodes
    {
        get
        {
            // The Tree is created on first access and then reused by later requests in the same
            // session.
            if (Session[treeSessionKey] == null)
            {
                Session[treeSessionKey] = new Tree();
            }

            return Session[treeSessionKey] as Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return rBlnProfit; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcBlnProfit; }
    }

}
