/*
 * Lists IntCstData rows as a tree in a repeater, loading either the whole tree or only the rows
 * under nodes the user has expanded. The expansion state lives in a Tree object kept in session,
 * so it survives postbacks. A first request resets that state and gives the data source the query
 * from SqlMain. A delete runs a stored procedure, then rebuilds the query and rebinds the
 * repeater. IExpandablePage exposes the tree, repeater and data source.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torbeto.Domain;
using LantaVio;
using Expander;
using System.Web.Profile;

public partial class DataManagement_IntCstDataView : DtMngPage, IExpandablePage
{
    /// <summary>
    /// Set in Page_Load and used by ExpandedNodes as the session key, so ExpandedNodes relies on
    /// Page_Load having run first.
    /// </summary>
    private string treeSessionKey;

 
    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree IntCstDataView";
        // Hidden on every request; only a failed delete shows it again.
        tdError.Visible = false;


        if (!Page.IsPostBack)
        {
            // Resets the session-held expansion state before SqlMain reads it, so a fresh visit
            // does not reuse an earlier visit's expansion.
            ExpandedNodes.RemoveAll();
            dtSrcIntCstData.SetSql(SqlMain());
        }

        
    }

    /// <summary>
    /// Delete clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The button's CommandArgument carries the row id; SQLDelete parses it.
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            // The query is rebuilt before DataBind so the repeater reflects the current expansion
            // state after the row is gone.
            dtSrcIntCstData.SetSql(SqlMain());
            rIntCstData.DataBind();

        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }
    /// <summary>
    /// SQL Delete
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private string SQLDelete(string id)
    {
        // int.Parse throws on a non-numeric id, and DeleteClicked shows that message; "42" gives
        // "execute spIntCstDataDel 42".
        return string.Format(@"execute spIntCstDataDel {0}", int.Parse(id));
    }

    /// <summary>
    /// SQL Main
    /// </summary>
    /// <returns></returns>
    public string SqlMain()
    {
        string where = "";
        
        // When everything is expanded, where stays empty and the recursion walks the whole tree.
        // Otherwise the recursive step keeps only children of expanded ids. With no expanded ids,
        // "1 = 2" stops the recursion, so only the root rows from the anchor come back.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList = ExpandedNodes.IdList;

            // medis nėra išklotintas visas - skaitome tik vieną lygį
            if (idList != "")
                where = DomainHelpers.Arguments(" where T1.ParentId in ({0})", idList);
            else
                where = $" where 1 = 2";
        }

        // ReqNo chains numbers with dots, so parent No 2 and child No 5 give "2.5". Sort pads each
        // No to three digits, giving "002.005", so string order matches numeric order for numbers
        // up to 999. The {0} filter applies at every recursion level, so a dropped row's
        // descendants are dropped too.
        return DomainHelpers.Arguments(@"
            with IntCstDataTmp(Id, ParentId, No, [Group], Description, Memorandum, Data, ReqNo,Sort)
            as
            (
                select Id, ParentId, No, [Group], Description, Memorandum, Data, convert(varchar(max), No),
                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
                from IntCstData
                where ParentId is null

                union all

                select T1.Id, T1.ParentId, T1.No, T1.[Group], T1.Description, T1.Memorandum, T1.Data,
                convert(varchar(max), T2.ReqNo) + '.' + convert(varchar(max), T1.No),
                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
                from IntCstData as T1
	                inner join IntCstDataTmp as T2 on T2.Id = T1.ParentId
                {0}
            )
            select Id, ParentId, No, [Group], Description, Data, ReqNo, Memorandum
            from IntCstDataTmp
            order by Sort 
            ", where);
    }


    public Tree ExpandedNodes
    {
        get
        {
            // The Tree is created on first use for each session.
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();
            return Session[treeSessionKey] as Tree;
        }
    }

    /// <summary>
    /// Main repeater
    /// </summary>
    public Repeater MainRepeater
    {
        get { return this.rIntCstData; }
    }

    /// <summary>
    /// Main data source
    /// </summary>
    public SqlDataSource MainDataSource
    {
        get { return this.dtSrcIntCstData; }
    }
}
