/*
 * Lists document groups and documents as an expandable tree whose visible part follows the
 * expanded nodes kept in session. SqlMain builds the query from that Tree. On the first request,
 * Page_Load binds the query and shows the empty-data block when it returns no rows. The item
 * handler styles group rows as full-width headings and gives each document row two nested user
 * lists. The repeater and its data source are exposed through the IExpandablePage properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using Expander;
using LantaVio;

public partial class Content : AddPage, IExpandablePage
{
    /// <summary>
    /// Session key for the Tree; it is assigned in Page_Load, which must run before ExpandedNodes
    /// is read.
    /// </summary>
    private string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        treeSessionKey = "Tree Content";

        if (IsPostBack == false)
        {
            sdsContent.SetSql(SqlMain());

            // Runs the same query a second time only to count its rows.
            if (DbServer.Main.GetDataTable(SqlMain()).Rows.Count == 0)
            {
                emptyData.Visible = true;
            }
        }
    }

    public override string getDocumentCode()
    {
        return "Turinys";
    }

    protected void rptDocuments_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            DataRow row = (e.Item.DataItem as DataRowView).Row;


            HtmlTableCell td1 = (HtmlTableCell)e.Item.FindControl("tdDescription");
            HtmlTableCell td2 = (HtmlTableCell)e.Item.FindControl("tdDocCode");
            HtmlTableCell td0 = (HtmlTableCell)e.Item.FindControl("td0");
            HtmlTableCell td3 = (HtmlTableCell)e.Item.FindControl("td1");

            HtmlTableCell td4 = (HtmlTableCell)e.Item.FindControl("td2");
            HtmlTableCell td5 = (HtmlTableCell)e.Item.FindControl("td3");
            HtmlTableCell td6 = (HtmlTableCell)e.Item.FindControl("td4");
            HtmlTableCell td7 = (HtmlTableCell)e.Item.FindControl("td5");
            HtmlTableCell td8 = (HtmlTableCell)e.Item.FindControl("td6");
            Literal ltrGrpNo = (Literal)e.Item.FindControl("ltrGrpNo");
            HyperLink lnkForm = (HyperLink)e.Item.FindControl("lnkForm");
            // External documents keep their link visible but not clickable.
            if (row["IsExternal"].ToString()== "1")
            {
                HyperLink lnk = (HyperLink)e.Item.FindControl("lnkForm");
                lnk.Enabled = false;
            }
            // Group rows hide the added-documents block and six detail cells, and the description
            // cell spans eight columns so the row forms a heading.
            if (row["Group"].ToString() == "1")
            {
                HtmlContainerControl directoryGroup = (HtmlContainerControl)td0.FindControl("addedDocuments");

                directoryGroup.Visible = false;
                td3.Visible = td4.Visible = td5.Visible = td6.Visible = td7.Visible = td8.Visible = false;
                td1.Attributes.Add("class", "em0");
                td1.ColSpan = 8;
                td2.Attributes.Add("class", "documentNo em0");
                ltrGrpNo.Visible = true;
                lnkForm.Visible = false;
            }
            else
            {
                SqlDataSource excUsersDS = (SqlDataSource)e.Item.FindControl("sdsExcUsers");
                SqlDataSource vrfUsersDS = (SqlDataSource)e.Item.FindControl("sdsVrfUsers");

                // Each document row gets its own executor and verifier queries, keyed by its
                // document Id.
                excUsersDS.SetSql(SQLExcUsers((int)row["Id"]));
                vrfUsersDS.SetSql(SQLVrfUsers((int)row["Id"]));
            }
        }


    }

    /// <summary>
    /// The distinct ids list each executor once, however many procedures they have on the document.
    /// The int id is formatted directly into the SQL text.
    /// </summary>
    private string SQLExcUsers(int documentId)
    {
        string sql =
            @"
                with DocumentsTmp(ExcUserId)
                as
                (
                    select distinct ExcUserId
                    from AdtProcedures
                    where DocumentId = {0}
                )
                select Users.FllName UsrFllName
                from DocumentsTmp
                    join Users on DocumentsTmp.ExcUserId = Users.Id
            ";


        return string.Format(sql, documentId);
    }

    /// <summary>
    /// Works like SQLExcUsers, but over the verifier ids.
    /// </summary>
    private string SQLVrfUsers(int documentId)
    {
        string sql =
            @"
                with DocumentsTmp(VrfUserId)
                as
                (
                    select distinct VrfUserId
                    from AdtProcedures
                    where DocumentId = {0}
                )
                select Users.FllName UsrFllName
                from DocumentsTmp
                    join Users on DocumentsTmp.VrfUserId = Users.Id
            ";


        return string.Format(sql, documentId);
    }





    /// <summary>
    /// Unless every node is expanded, the recursive tree step and the documents are filtered to the
    /// expanded ids. With nothing expanded, 'where 1 = 2' leaves only the root groups and no
    /// documents. Root groups always appear because the filter sits only in the recursive member.
    /// </summary>
    public string SqlMain()
    {
        string idList = "";
        string idList1 = "";

        if (ExpandedNodes.AllExpanded == false)
        {
            string expList = ExpandedNodes.IdList;

            if (expList != "")
            {
                idList = Torbeto.Domain.DomainHelpers.Arguments(" where T1.ParentId in ({0})", expList);
                idList1 = Torbeto.Domain.DomainHelpers.Arguments("where T2.Id in ({0})", expList);
            }
            else
            {
                idList = " where 1 = 2";
                idList1 = " where 1 = 2";
            }
        }

        // Sort pads each level's No to three digits, so path 1.2.10 sorts as '001.002.010', after
        // '001.002.002'. Group rows carry Id 0 and their own id as IdT, while documents carry
        // their id negated as IdT. A form name without '?' becomes, for example,
        // 'Form.aspx?docCode=1.2.3&DocumentId=45'; a name that already contains '?' only gets
        // '&docCode=...'. Documents appear only when vwAvlUsrDocuments lists them. The left join
        // to DocDates keeps documents that have no procedures, with null dates.
        return Torbeto.Domain.DomainHelpers.Arguments(@"
            with DocGroupsTree (Id, ParentId, ReqursiveNo, [No], [Description], Sort) as
			(
				select Id, ParentId, convert(varchar(max), No) as ReqursiveNo, No, Description,
					convert(varchar (max), replicate('0', 3 - len(convert(varchar(max), No))) + convert(varchar (max), No)) as Sort
				from DocGroups
				where ParentId is null

				union all
				
				select T1.Id, T1.ParentId, convert(varchar(max),T2.ReqursiveNo) + '.' + convert(varchar(max),T1.No), T1.No, T1.Description,
					convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
				from DocGroups as T1
					inner join DocGroupsTree as T2 on T2.Id = T1.ParentId
				{0}
			)
			,
			Docs(Id,DocGroupId,IdT,ParentIdT,DocCode,[Description],CntDescription,IsExternal,[WebFrmFlName],
				HasRsrRmr, RsrRmrAdtConclusion, RsrRmrAdtReport, RsrRmrLtrDirection, Comment,Conclusion, Sort, [Group]) as
			(
				select 0 Id, Id DocGroupId, Id as IdT,ParentId as ParentIdT, ReqursiveNo DocCode, Description, '' CntDescription,  0 IsExternal, null WebFrmFlName,
					0 HasRsrRmr, null RsrRmrAdtConclusion, null RsrRmrAdtReport, null RsrRmrLtrDirection, null Comment,
					null Conclusion, Sort, 1 [Group]
				from DocGroupsTree
				 
				union all

				select T1.Id, T1.DocGroupId, -T1.Id as IdT,  T2.Id as ParentIdT, convert(varchar(max), T2.ReqursiveNo) + '.' + convert(varchar(max), T1.No), T1.Description, T1.CntDescription,
					T1.IsExternal,
					case 
						when PatIndex('%?%', T1.WebFrmFlName) > 0
							then WebFrmFlName + '&docCode=' + convert(varchar(max), T2.ReqursiveNo) + '.' + convert(varchar(max), T1.No)
						when (PatIndex('%?%', T1.WebFrmFlName)) = 0
							then WebFrmFlName + '?docCode=' + convert(varchar(max), T2.ReqursiveNo) + '.' + convert(varchar(max), T1.No)+'&DocumentId=' + convert(varchar(max), T1.Id)
					else null
					end,
					T1.HasRsrRmr, T1.RsrRmrAdtConclusion, T1.RsrRmrAdtReport, T1.RsrRmrLtrDirection,
					T1.Comment, T1.Conclusion,
					convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No)), 0
				from Documents as T1
					join DocGroupsTree as T2 on T1.DocGroupId = T2.Id
				{1} 
			)
			,
			DocDates (DocumentId, ExcDate, VrfDate) as 
            (
                select DocumentId, max(ExcDate), max(VrfDate)
                from AdtProcedures
                where DocumentId is not null
                group by DocumentId
            ),
            Q (Id, DocGroupId, IdT, ParentIdT, DocCode, Description, WebFrmFlName, ExcDate, VrfDate, IsExternal, Comment, Conclusion, Sort, [Group]) as
            (
	            select Id, DocGroupId, IdT,  ParentIdT, DocCode, Description, null WebFrmFlName, null as ExcDate, null as VrfDate, 0 IsExternal, null Comment, null Conclusion,
		            Sort, [Group]
	            from Docs
	            where [Group] = 1

	            union all 

	            select T1.Id, T1.DocGroupId, IdT,  ParentIdT, T1.DocCode, T1.CntDescription, T1.WebFrmFlName, T3.ExcDate, T3.VrfDate, T1.IsExternal, T1.Comment, T1.Conclusion,
		            T1.Sort, T1.[Group]
	            from Docs as T1 
		            join vwAvlUsrDocuments T2 on T2.DocumentId = T1.Id and T1.[Group] = 0
		            left join DocDates as T3 on T2.DocumentId = T3.DocumentId
                
            )
            select *, (select count(Id) from DocFile T1 where T1.DocumentId = Q.Id) DocFileCount
            from Q
                where Q.Id not in (163) -- hidden temp 'Finansiniai rodikliai'

            order by Sort", idList, idList1);
    }

    /// <summary>
    /// Creates the Tree lazily in session state, so the expansion state persists for each user
    /// session across requests.
    /// </summary>
    public Tree ExpandedNodes
    {
        get
        {
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree;
        }
    }

    /// <summary>
    /// Exposes the repeater and its data source to IExpandablePage callers.
    /// </summary>
    public Repeater MainRepeater
    {
        get
        {
            return rptContent;
        }
    }

    public SqlDataSource MainDataSource
    {
        get
        {
            return sdsContent;
        }
    }
}
