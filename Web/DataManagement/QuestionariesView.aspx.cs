/*
 * Shows the questionnaire tree of one chosen document, with rows that expand on demand and an
 * expanded set kept in a session Tree. SQLQuestionarie feeds the filter drop-down list. Its
 * selection is kept in session through QuestionariesFilter and restored on a fresh visit. SqlMain
 * reads both the selection and the expanded set to build the tree query. Each filter click or
 * delete rebuilds that query and refreshes the updQuestionaries panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;
using Expander;
using Torbeto.Domain;


public partial class DataManagement_QuestionariesView : DtMngPage, IExpandablePage
{
    private string treeSessionKey;
    Dictionary<string, IFilterControl> filterControls;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Event subscriptions do not carry over between requests, so the handler is attached on
        // every load, postbacks included.
        filter.onFilterClick += DataManagement_QuestionariesView_onFilterClick;

        filterControls = filter.FilterControls;
        treeSessionKey = "Tree QuestionariesView";
        tdError.Visible = false;

        if (!IsPostBack)
        {
            dtSrcQuestionariesFilter.SetSql(SQLQuestionarie());

            // On a fresh visit, if the filter is empty and session holds a saved value other than
            // the text null, the list is bound first so the saved value is among its items before
            // it is set. That is why the filter data source query is set just above.
            if (filterControls["ddlFilter"].IsEmpty && !string.IsNullOrEmpty(Session["QuestionariesFilterSelectedValue"] as string) && (string)Session["QuestionariesFilterSelectedValue"] != "null")
            {
                Helpers.findControl("ddlFilter", filter).DataBind();

                filterControls["ddlFilter"].Value = (string)Session["QuestionariesFilterSelectedValue"];
            }

            // Each fresh visit starts with all nodes collapsed.
            ExpandedNodes.RemoveAll();
            dtSrcQuestionaries.SetSql(SqlMain());
        }
    }

    private void DataManagement_QuestionariesView_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        dtSrcQuestionaries.SetSql(SqlMain());

        updQuestionaries.Update();
    }

    /// <summary>
    /// Reading this property also writes the current filter value to session, or the text null when
    /// nothing is chosen. SqlMain reads it, so every rebuild of the query saves the selection for
    /// the next visit.
    /// </summary>
    private string QuestionariesFilter
    {
        get
        {
            Session["QuestionariesFilterSelectedValue"] = filterControls["ddlFilter"].IsEmpty ? "null" : filterControls["ddlFilter"].Value;

            return (string)Session["QuestionariesFilterSelectedValue"];
        }
    }

    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            dtSrcQuestionaries.SetSql(SqlMain());
            // After a delete, the filter list is rebuilt along with the tree.
            dtSrcQuestionariesFilter.SetSql(SQLQuestionarie());
            updQuestionaries.Update();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    private string SQLDelete(string id)
    {
        return string.Format(@"execute spQuestionariesDel {0}", "'" + (id ?? "").Replace("'", "''") + "'");
    }

    private static string SqlLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    /// <summary>
    /// Builds the filter items: a leading empty item with Sort '0', then the documents that are not
    /// groups and whose WebFrmFlName contains one of four page names. Each item shows DocCode and
    /// the description cut to 60 characters.
    /// </summary>
    private string SQLQuestionarie()
    {
        return @"
               with DocGroupsTree(Id, ParentId, No, Description, Level, Sort)
                as
                (	
	                select Id, ParentId, convert(varchar(max), [No]), Description, 0 as Level,
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	                from DocGroups
	                where ParentId is null
                	
	                union all

	                select T1.Id, T1.ParentId, convert(varchar(max), T2.No) + '.' + convert(varchar(max), T1.No), T1.Description, T2.Level + 1,
	                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from DocGroups T1
		                inner join DocGroupsTree T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort, '0' as DocCode

                union all

                select convert(varchar(max), Id), DocCode + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort, DocCode
                from vwAllDocuments
                where [Group] = 0
                      and ((PATINDEX('%Questionaries.aspx%', WebFrmFlName) > 0)
OR (PATINDEX('%CstBsnInfo.aspx%', vwAllDocuments.WebFrmFlName) > 0) 
OR (PATINDEX('%PsbDoAdtEstimations.aspx%', vwAllDocuments.WebFrmFlName) > 0)
OR (PATINDEX('%IntCstData.aspx%', vwAllDocuments.WebFrmFlName) > 0)
)
                order by Sort
            ";
    }

    public string SqlMain()
    {
        string where = "";

        // When all nodes are expanded, the recursive member has no filter. Otherwise only children
        // of expanded parents are joined, and with no expanded node the always-false 1 = 2 leaves
        // only the root questions.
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

        string documentId = QuestionariesFilter;
        // With no document chosen, the placeholder receives the bare null keyword; otherwise it
        // receives the quoted id.
        string documentIdSql = documentId == "null" ? "null" : SqlLiteral(documentId);

        // RecursiveNo holds the plain dotted number for display, and FllCode holds the zero-padded
        // one for ordering. For example, parent No 2 with child No 10 gives RecursiveNo '2.10' and
        // FllCode '002.010'. '002.010' sorts after '002.009', whereas '2.10' would sort before
        // '2.9'.
        return DomainHelpers.Arguments(@"
               with QuestionariesTree(Id, ParentId, DocumentId, [RecursiveNo], [No], Question, [Group], MtdReference, Answer, Level, FllCode)
                    as
                    (
	                    select Id, ParentId, DocumentId, convert(varchar(max), [No]), [No], Question, [Group], MtdReference, Answer, 0 Level,
		                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) FllCode
	                    from Questionaries
	                    where ParentId is null and DocumentId = {0}

	                    union all
                    	
	                    select T1.Id, T1.ParentId, T1.DocumentId, (convert(varchar(max), T2.[RecursiveNo]) + '.' + convert(varchar(max), T1.[No])) as [RecursiveNo], T1.[No], T1.Question, T1.[Group], T1.MtdReference, T1.Answer, T2.Level + 1,
	                    convert(varchar (100), T2.FllCode + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from Questionaries as T1
		                    inner join QuestionariesTree as T2 on T2.Id = T1.ParentId
                        {1}
                    )
                    select Id, ParentId, DocumentId, RecursiveNo, [No], Question,  [Group], MtdReference
                    from  QuestionariesTree as T1
                    order by FllCode
            ", documentIdSql, where);
    }

    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
            {
                Session[treeSessionKey] = new Tree();
            }

            return Session[treeSessionKey] as Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return rQuestionaries; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcQuestionaries; }
    }
}
