/*
 * Shows the SgnDstEvlItems tree of one selected SgnDstEvaluations entry and deletes items through
 * a stored procedure. A dropdown filled by SQLFilter picks the entry, and the choice is remembered
 * in Session. The first load restores that choice before SqlMain runs. SqlMain takes the choice
 * from QuestionariesFilter and the expanded nodes from the Session-held Tree, and the filter click
 * rebuilds the query and refreshes the grid's panel.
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

public partial class DataManagement_SgnDstEvlItemsView : DtMngPage, IExpandablePage
{
    string treeSessionKey;
    /// <summary>
    /// Cached from filter.FilterControls on each load; QuestionariesFilter reads the dropdown
    /// through it.
    /// </summary>
    Dictionary<string, IFilterControl> filterControls;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Attached on every request, because event subscriptions are not kept between postbacks.
        filter.onFilterClick += DataManagement_SgnDstEvlItemsView_onFilterClick;
        filterControls = filter.FilterControls;
        treeSessionKey = "Tree SgnDstEvlItemsView";

        tdError.Visible = false;
        if (!IsPostBack)
        {
            dtSrcSgnDstEvlItemsFilter.SetSql(SQLFilter());

            // Inicializuojam filtrą jei anksčiau reikšmė jau buvo parinkta
            if (filterControls["ddlFilter"].IsEmpty &&
                !string.IsNullOrEmpty(Session["SgnDstEvlItemsFilterSelectedValue"] as string) &&
                (string)Session["SgnDstEvlItemsFilterSelectedValue"] != "null")
            {
                // The list is bound first so it holds its options before the stored value is
                // assigned.
                Helpers.findControl("ddlFilter", filter).DataBind();
                filterControls["ddlFilter"].Value = (string)Session["SgnDstEvlItemsFilterSelectedValue"];
            }

            //Inicializuojam medžio būseną
            ExpandedNodes.RemoveAll();
            // Runs after the restore, so the first query already uses the remembered selection.
            dtSrcSgnDstEvlItems.SetSql(SqlMain());
        }

    }

    // Filtro klausimynų elementai pagal klausimyną
    void DataManagement_SgnDstEvlItemsView_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        // The tree state is left as it is. QuestionariesFilter, which SqlMain reads, stores the
        // new choice in Session.
        dtSrcSgnDstEvlItems.SetSql(SqlMain());
        updSgnDstEvlItems.Update();
    }

    private string QuestionariesFilter
    {
        get
        {
            int selectedId;
            // Every read also writes Session: the parsed Id when a value is chosen, otherwise the
            // text "null". That text is inlined as "SgnDstEvaluationId = null", which matches no
            // row with ANSI_NULLS on. No items show until a choice is made.
            Session["SgnDstEvlItemsFilterSelectedValue"] = !filterControls["ddlFilter"].IsEmpty && int.TryParse(filterControls["ddlFilter"].Value, out selectedId) ? selectedId.ToString() : "null";
            return (string)Session["SgnDstEvlItemsFilterSelectedValue"];
        }
    }

    //Salinam įrašą
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The Id comes from CommandArgument; int.Parse in SQLDelete throws on non-numeric
            // text, and the catch shows it in tdError.
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(id));

            dtSrcSgnDstEvlItems.SetSql(SqlMain());
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }

    }

    private string SQLDelete(string id)
    {
        return string.Format("execute spSgnDstEvlItemsDel {0}", int.Parse(id));
    }

    //Filtro sql
    private string SQLFilter()
    {
        // Lists every entry for the dropdown. A blank row comes first, because its Sort '0' sorts
        // before padded values such as '001'. Each other row shows its dotted number and a name
        // cut to 60 characters, with "..." added when the name is longer.
        return @"
                with SgnDstEvaluationsTmp (Id, ParentId, Name, No, Sort)
                as
                (
                    select Id, ParentId, Name, convert(varchar(max), No) as No,
                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
                    from SgnDstEvaluations
                    where ParentId is null

                    union all

                    select T1.Id, T1.ParentId, T1.Name, T2.No + '.' + convert(varchar(max), T1.No),
                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
                    from SgnDstEvaluations as T1
                        inner join SgnDstEvaluationsTmp as T2 on T2.Id = T1.ParentId

                )
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), Id) as Value, (No + ' - ' + left(Name, 60) + case when len(Name) > 60 then '...' else '' end) as Text, Sort
                from SgnDstEvaluationsTmp as T1
                order by Sort
            ";
    }

    //Pagrindinis sql rodomas puslapyje
    public string SqlMain()
    {
        string filter = "";

        // When everything is expanded there is no filter. Otherwise only children of expanded Ids
        // are walked, and with none expanded only the root items remain.
        if (!ExpandedNodes.AllExpanded)
        {
            string ids = ExpandedNodes.IdList;
            if (ids != "")
                filter = DomainHelpers.Arguments(" where T1.ParentId in ({0})", ids);
            else
                filter = " where 1 = 2";
        }

        // {0} limits only the root items to the chosen entry. Children join by ParentId alone, so
        // they follow their root. Sort pads each No to three digits, so 1.10 follows 1.9.
        // SgnDstEvaluationsName is looked up per row by a subquery.
        return DomainHelpers.Arguments(@"
               with SgnDstEvlItmTmp (Id, ParentId, SgnDstEvaluationId, No, ReqNo, [Group], Description, Sort)
                    as
                    (
	                    select Id, ParentId, SgnDstEvaluationId, No, convert(varchar(max), No) as ReqNo, [Group], Description,
	                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                    from SgnDstEvlItems
	                    where ParentId is null
		                    and SgnDstEvaluationId = {0}

	                    union all

	                    select T1.Id, T1.ParentId, T1.SgnDstEvaluationId, T1.No, T2.ReqNo + '.' + convert(varchar(max), T1.No), T1.[Group], T1.Description,
	                    convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from SgnDstEvlItems as T1
		                    inner join SgnDstEvlItmTmp as T2 on T2.Id = T1.ParentId
                        {1}

                    )
                    select T1.Id, T1.ParentId, T1.No, T1.ReqNo, T1.[Group], T1.Description, 
	                    (select Name from SgnDstEvaluations where Id = T1.SgnDstEvaluationId) as SgnDstEvaluationsName, T1.SgnDstEvaluationId
                    from SgnDstEvlItmTmp as T1
                    order by Sort 
            ", QuestionariesFilter, filter);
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
        get { return rSgnDstEvlItems; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcSgnDstEvlItems; }
    }
}
