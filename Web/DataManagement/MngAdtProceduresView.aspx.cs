/*
 * Shows audit procedures as a tree, optionally narrowed to one procedure group chosen in a
 * dropdown filter, and lets rows be deleted. Page_Load reloads the status classifications, hooks
 * the filter's click event and keeps its controls. On a first request it also resets expansion
 * state and fills the group dropdown's data source. It then restores the last chosen filter from
 * session and builds the main query. SqlMain reads FilterSelectedValue, which writes the current
 * dropdown value back to session, so every query build also remembers the filter. Filter clicks
 * and deletes rebuild the query and refresh the update panel.
 */
using System;
using System.Linq;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Torbeto.Repository.MsSql;
using Torbeto.Repository.MsSql.Repositories;
using LantaVio;
using Torbeto.Domain;
using System.Collections.Generic;
using Expander;
using System.Web.Profile;
using Torbeto.Domain.Types;

public partial class DataManagement_MngAdtProceduresView : DtMngPage, IExpandablePage
{
    /// <summary>
    /// Set in Page_Load and used by ExpandedNodes as the session key.
    /// </summary>
    private string treeSessionKey;
    /// <summary>
    /// Filter controls keyed by control id; this page reads "ddlFilter".
    /// </summary>
    private Dictionary<string, IFilterControl> filterControls;
    /// <summary>
    /// Status classifications keyed by Id, used by GetAdtPrcStatusText while rows are bound.
    /// </summary>
    private Dictionary<int, Classification> dicAdtPrcStatus;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Rebuilt on every request, postbacks included, because page fields do not persist between
        // requests. ToDictionary throws if two classifications share an Id.
        dicAdtPrcStatus = ClassificationRepository.GetAll(EnumCode.AdtPrcStatusType).ToDictionary(s => s.Id);

        // glabalus filtras
        filter.onFilterClick += DataManagement_MngAdtProceduresView_onFilterClick;
        filterControls = filter.FilterControls;

        treeSessionKey = "Tree MngAdtProceduresView";
        tdError.Visible = false;

        if (!Page.IsPostBack)
        {
            // Resets the session-held expansion state before SqlMain reads it.
            ExpandedNodes.RemoveAll(); ;
            dtSrcAdtProceduresGroups.SetSql(SQLProceduresGroup());

            // Restores the saved filter only when the dropdown is empty and session holds a real
            // value; the string "null" means no filter. The dropdown is bound first so it has
            // items before its value is set.
            if (filterControls["ddlFilter"].IsEmpty && !string.IsNullOrEmpty(Session["AdtProceduresFilterSelectedValue"] as string) && (string)Session["AdtProceduresFilterSelectedValue"] != "null")
            {
                Helpers.findControl("ddlFilter", filter).DataBind();
                filterControls["ddlFilter"].Value = (string)Session["AdtProceduresFilterSelectedValue"];
            }

            // SqlMain reads the filter restored above, so this must come after the restore.
            dtSrcAdtProcedures.SetSql(SqlMain());           
            updGrdAdtProcedures.Update();

        }

       
    }

    /// <summary>
    /// Get adt prc status text
    /// </summary>
    /// <param name="adtPrcStatusId"></param>
    /// <returns></returns>
    public string GetAdtPrcStatusText(int? adtPrcStatusId)
    {
        // A null status gives empty text; an id missing from the dictionary throws
        // KeyNotFoundException.
        if (adtPrcStatusId.HasValue)
            return dicAdtPrcStatus[adtPrcStatusId.Value].Description;

        return "";
    }

    /// <summary>
    /// Ignores its argument and reads the filterControls field instead.
    /// </summary>
    private void DataManagement_MngAdtProceduresView_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        dtSrcAdtProcedures.SetSql(SqlMain());
        updGrdAdtProcedures.Update();

    }


    /// <summary>
    /// Filter value
    /// </summary>
    private string FilterSelectedValue
    {
        get
        {
            // Reading this property also saves the value in session: an empty dropdown is stored
            // as "null", otherwise its current value. Page_Load reads the same key to restore the
            // filter on a later first request.
            Session["AdtProceduresFilterSelectedValue"] = (filterControls["ddlFilter"].IsEmpty) ? "null" : filterControls["ddlFilter"].Value;
            return (string)Session["AdtProceduresFilterSelectedValue"];
        }
    }

    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            // Both queries are rebuilt because the deleted row may have been a group listed in the
            // filter dropdown.
            dtSrcAdtProcedures.SetSql(SqlMain());
            dtSrcAdtProceduresGroups.SetSql(SQLProceduresGroup());
            updGrdAdtProcedures.Update();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }

    /// <summary>
    /// SQL procedūrų grupių
    /// </summary>
    /// <returns></returns>
    private string SQLProceduresGroup()
    {
        // Builds the filter dropdown's items. The first row has empty Value and Text and Sort '0',
        // which orders before padded sorts like '001', so the list starts with a blank choice.
        // Only rows with [Group] = 1 are listed. Text is the dotted number plus up to 60
        // description characters, with "..." added when longer; for example "1.3 - " followed by
        // the first 60 characters of a 70-character description and "...".
        return @"
                with Procedures ( Id, ParentId, RecursiveNumber, No, [Group], Description, Level, Sort)
                as
                (
	                select Id, ParentId, convert(varchar (max), No) as RecursiveNumber, No, [Group], Description,
		                0 as Level, convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                from AdtProcedures
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, T2.RecursiveNumber + '.' + convert(varchar (max), T1.No), T1.No, T1.[Group], T1.Description, T2.Level + 1,
		                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from AdtProcedures as T1
		                inner join Procedures as T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), Id), RecursiveNumber + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from Procedures
                where [Group] = 1
                order by Sort
            ";
    }
    /// <summary>
    /// SQL delete
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private string SQLDelete(string id)
    {
        // int.Parse throws on a non-numeric id, and DeleteClicked shows that message.
        return string.Format(@"execute spAdtProceduresDel {0}", int.Parse(id));
    }

    /// <summary>
    /// SQL pagrindinės - kategorijų
    /// </summary>
    /// <returns></returns>
    public string SqlMain()
    {
        string sqlRecursion = "";
        string where = "";
        string filterValue = FilterSelectedValue;
        // A numeric filter value is reparsed as an int, and a non-numeric one throws. An empty
        // value or "null" passes through unchanged.
        string filterId = (!string.IsNullOrEmpty(filterValue) && filterValue != "null") ? int.Parse(filterValue).ToString() : filterValue;

        // When everything is expanded, where and sqlRecursion stay empty, so every row the join
        // returns is listed. Otherwise root rows are listed along with children of expanded nodes
        // through the appended "or" clause. An empty id list uses (-1), keeping the in (...)
        // clause well-formed.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList = ExpandedNodes.IdList;

            // medis nėra išklotintas visas - skaitome tik vieną lygį
            if (idList != "")
                sqlRecursion = DomainHelpers.Arguments(" or T1.ParentId in ({0})", idList);
            else
                sqlRecursion = " or T1.ParentId in (-1)";

            // tik pagrindinės kategorijos
            where = " where T1.ParentId is null";

            // Filter
            if (!string.IsNullOrEmpty(filterId) && filterId != "null")
                where = DomainHelpers.Arguments(" where T1.Id ={0}", filterId);

        }


        // {0} passes the filter id, or the literal null, to SubAdtProcedures, and the inner join
        // keeps only the ids it returns. {1} and {2} join into one where clause, for example "
        // where T1.ParentId is null or T1.ParentId in (3,7)". Rows come ordered by T1.Sort.
        return DomainHelpers.Arguments(@"
                select T1.Id, T1.ParentId, T1.RecursiveNumber, T1.No, T1.[Group], T1.Description, T1.AdtFieldId, T1.MtdReference, T1.DocumentId, T1.AssertionId,
	                    T1.TrgDuration, T1.TrgDate,	T1.ExcUserId, T1.VrfUserId, T3.Description  as AuditField, T4.Description as Assertion, T5.DocCode + ' - ' + T5.Description as Document,
	                    T6.FllName as ExcUser, T7.FllName as VrfUser, T1.AdtPrcStatusId
                    from vwAllAdtProcedures as T1
	                    inner join SubAdtProcedures({0}) as T2 on T1.Id = T2.Id
	                    left outer join AdtFields as T3 on T1.AdtFieldId = T3.Id
	                    left outer join Assertions as T4 on T1.AssertionId = T4.Id
	                    left outer join vwAllDocuments as T5 on T1.DocumentId = T5.Id
	                    left outer join Users as T6 on T1.ExcUserId = T6.Id
	                    left outer join Users as T7 on T1.VrfUserId = T7.Id
                    {1} {2}
                    order by T1.Sort
            ", filterId, where, sqlRecursion);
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
        get { return this.rAdtProcedures; }
    }

    /// <summary>
    /// Main data source
    /// </summary>
    public SqlDataSource MainDataSource
    {
        get { return this.dtSrcAdtProcedures; }
    }
}
