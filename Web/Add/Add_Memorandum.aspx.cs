/*
 * Shows up to three documents that have questions flagged as memorandum, each as an expandable
 * question tree in its own repeater panel. SqlTop lists those documents in group and document
 * order. On the first request, Page_Load binds the first three of them to the panels, and the
 * indexer maps a panel index from 0 to 2 back to the same document's data source, repeater, SQL
 * and expansion state. Expansion state is kept in session per document id, and SqlIntCstData reads
 * it to decide which child questions to fetch. Page_Load sets treeSessionKey on every request,
 * before the indexer or GetExpandedNodes read session.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

using Torbeto;
using Torbeto.Domain;
using LantaVio;


public partial class Add_Memorandum : AddPage, Expander.IExpandablePageIndex, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Prefix of the session keys for expansion trees; the document id is appended to it, so each
    /// document keeps its own tree.
    /// </summary>
    private string treeSessionKey;



    protected void Page_Load(object sender, EventArgs e)
    {
        this.treeSessionKey = "Tree Add_Memorandum";


        if (!IsPostBack)
        {

            // Panels start hidden, and only the ones that get a document below are shown again.
            upFirstRepeater.Visible = false; upSecondRepeater.Visible = false; upThirdRepeater.Visible = false;

            // Clears the stored expansion of the documents behind panels 0 to 2, so a fresh visit
            // shows them collapsed. Each this[i] call runs SqlTop again.
            for (int i = 0; i < 3; ++i)
                this[i].ExpandedNodes.RemoveAll();

            DataTable dt = DbServer.Main.GetDataTable(SqlTop());
            bool hasData = false;
            int k = 0;
            foreach(DataRow dr in dt.Rows)
            {
                // k counts the panels filled so far. Each of the first three rows with a positive
                // count fills the next panel, and any later rows are ignored.
                if(k == 0 && (Int32)dr["Memorandum"] > 0)
                {
                    upFirstRepeater.Visible = true;
                    dtSrcIntCstData.SetSql(this.SqlIntCstData(dr["DocumentId"].ToInt().Value));
                    LblOne.Text = DbServer.Main.GetDataCell(SqlDocName(dr["DocumentId"].ToInt().Value)).ToString();

                    hasData = true;
                    ++k;
                }
                else if(k == 1 && (Int32)dr["Memorandum"] > 0)
                {
                    upSecondRepeater.Visible = true;
                    dtSrcPsbDoAdtEstimations.SetSql(this.SqlIntCstData(dr["DocumentId"].ToInt().Value));
                    LblTwo.Text = DbServer.Main.GetDataCell(SqlDocName(dr["DocumentId"].ToInt().Value)).ToString();

                    hasData = true;
                    ++k;
                }
                else if(k == 2 && (Int32)dr["Memorandum"] > 0)
                {
                    upThirdRepeater.Visible = true;
                    dtSrcBsnCstInfo.SetSql(this.SqlIntCstData(dr["DocumentId"].ToInt().Value));
                    LblThird.Text = DbServer.Main.GetDataCell(SqlDocName(dr["DocumentId"].ToInt().Value)).ToString();

                    hasData = true;
                    ++k;
                }
            }

            // The "no data" block appears only when no panel was filled.
            this.noDataTable.Visible = !hasData;
        }

    }

    /// <summary>
    /// SQL užklausa viršutinei lentelei
    /// </summary>
    /// <returns>Užklausos teksttas</returns>
    private string SqlTop()
    {
        // Counts the memorandum-flagged questions per document. Because of the where filter, each
        // returned document has a count of at least one. The order by fixes which document lands
        // in which panel.
        string sql = @"
				select * from
                (
                        select count(T1.Id) Memorandum, T2.DocumentId
				        from Questionaries T1
				        inner join vwQuestionariesTree T2 on T2.Id = T1.Id
                
				        where T1.Memorandum = 1
				        group by   T2.DocumentId
                ) as Z1
                inner join Documents D1 on Z1.DocumentId = D1.Id
                inner join DocGroups D2 on D1.DocGroupId = D2.Id
                order by D2.No, D1.No
		";

        return sql;
    }

    private string SqlDocName(int documentId)
    {
        string sql = DomainHelpers.Args(@"
				select Description
				from Documents  where Id = {0}
		", documentId);
        return sql;
    }

    #region SQL

    /// <summary>
    /// Builds the question tree of one document, limited to memorandum questions and their
    /// ancestors, and expanded only as far as the session tree allows.
    /// </summary>
    private string SqlIntCstData(int documentId)
    {
        Expander.Tree nodes = this.GetExpandedNodes(documentId);

        string condition = "";
        // When all nodes are expanded, no condition is added. If none are expanded, "1 = 2" stops
        // the recursive step, so only root questions remain.
        if (!nodes.AllExpanded)
        {
            string ids = nodes.IdList;
            if (ids != "")
                condition = DomainHelpers.Arguments("and T1.ParentId in ({0})", ids);
            else
                condition = "and 1 = 2";
        }


        // R starts from the memorandum questions and climbs through ParentId, collecting every
        // ancestor; the null reached above a root is dropped by the final filter. IntCstDataTmp
        // builds dotted numbers such as "2.5" and a Sort key padded to three digits per level, so
        // No 5 under root 12 gives "012.005" and sorts correctly as text. The condition applies
        // only to the recursive step, so children of collapsed nodes, and everything below them,
        // are left out.
        string sql = DomainHelpers.Arguments(@"
				
			with R (Id) as
				(
					select distinct T1.Id
						from Questionaries T1
						inner join vwQuestionariesTree T2 on T2.Id = T1.Id
						where T1.Memorandum = 1 and T2.DocumentId = {1}

                    union all

					select T1.ParentId
						from Questionaries T1
						inner join vwQuestionariesTree T2 on T2.Id = T1.Id
						join R on R.Id = T1.Id
						where T2.DocumentId = {1}
               	)
				,
				IntCstDataTmp(Id, ParentId, [No], [Group], Description, Data, Sort)
				as
				(
					select T1.Id, T1.ParentId, convert(varchar(max), T1.No), T1.[Group], T1.Question Description, T1.Comment,
						convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No)) Sort
						from Questionaries T1
						inner join vwQuestionariesTree T2 on T2.Id = T1.Id
						where T1.ParentId is null and T2.DocumentId = {1}
			
					union all

					select T1.Id, T1.ParentId, convert(varchar(max), T2.No) + '.' + convert(varchar(max), T1.No),
						T1.[Group], T1.Question Description, T1.Comment,
						convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
					from Questionaries T1
						inner join vwQuestionariesTree T3 on T3.Id = T1.Id
						inner join IntCstDataTmp as T2 on T2.Id = T1.ParentId
						where T3.DocumentId = {1}
                    {0}
				)
				select Id, ParentId, No, [Group], Description, Data
				from IntCstDataTmp
				where Id in (select * from R where Id is not null)
				order by Sort
			", condition, documentId);
        return sql;
    }


    #endregion

    #region Expander

    /// <summary>
    /// The index is used as a document id, and a tree is created in session on first access.
    /// </summary>
    public Expander.Tree GetExpandedNodes(int index)
    {
        if (Session[treeSessionKey + index] == null)
            Session[treeSessionKey + index] = new Expander.Tree();

        return Session[treeSessionKey + index] as Expander.Tree;
    }

    #endregion

    /// <summary>
    /// Returns the pieces that belong to panel index 0, 1 or 2, re-reading SqlTop to find that
    /// panel's document.
    /// </summary>
    public Expander.ExpandableContext this[int index]
    {
        get
        {
            DataTable dt = DbServer.Main.GetDataTable(SqlTop());
            int i = 0;
            // If index goes past the returned rows, documentId stays 0 and the context is built
            // for document 0.
            int? documentId = 0;
            foreach (DataRow dr in dt.Rows)
            {
                if (index == i)
                {
                    documentId = dr["DocumentId"].ToInt();
                    break;
                }


                // i advances only for rows with a positive count, the same way Page_Load advances
                // k, so index n selects the document bound to panel n.
                if ((Int32)dr["Memorandum"] > 0)
                    ++i;
            }

            switch (index)
            {
                case 0:
                    return
                        new Expander.ExpandableContext()
                        {
                            DataSource = this.dtSrcIntCstData,
                            Repeater = this.rptIntCstData,
                            SqlMain = this.SqlIntCstData(documentId.Value),
                            ExpandedNodes = this.GetExpandedNodes(documentId.Value)
                        };
                case 1:
                    return
                        new Expander.ExpandableContext()
                        {
                            DataSource = this.dtSrcPsbDoAdtEstimations,
                            Repeater = this.rptPsbDoAdtEstimations,
                            SqlMain = this.SqlIntCstData(documentId.Value),
                            ExpandedNodes = this.GetExpandedNodes(documentId.Value)
                        };
                case 2:
                    return
                        new Expander.ExpandableContext()
                        {
                            DataSource = this.dtSrcBsnCstInfo,
                            Repeater = this.rptBsnCstInfo,
                            SqlMain = this.SqlIntCstData(documentId.Value),
                            ExpandedNodes = this.GetExpandedNodes(documentId.Value)
                        };
                default:
                    // Any index other than 0, 1 or 2 throws.
                    throw new Exception("Neapibrėžtas indeksas");

            }
        }
    }
}
