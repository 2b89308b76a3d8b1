/*
 * Shows the Accounts tree in a repeater and offers deletion and bulk clean-up of account values.
 * SqlMain builds the one query behind the grid, a recursive CTE that composes each account's
 * dotted full code. It can skip accounts that carry values, and it walks only the nodes expanded
 * in a Tree kept in Session. Page_Load resets that tree on the first load, and the filter click
 * expands everything and rebuilds the SQL. Each button handler runs a generated T-SQL batch
 * through DbServer.Main and shows any exception text in InfoMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using Expander;
using Torbeto.Domain;

public partial class AccountsView : DtMngPage, IExpandablePage
{
    /// <summary>
    /// Session key for this page's Tree. ExpandedNodes reads it, so Page_Load must assign it before
    /// the tree is touched.
    /// </summary>
    string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Attached on every request, postbacks included, because event subscriptions are not kept
        // between requests. Without it the filter click would never reach
        // AccountsView_onFilterClick.
        filter.onFilterClick += AccountsView_onFilterClick;
        treeSessionKey = "Tree AccountsView";

        // Reset to a hidden Info message on every request; on errors the handlers keep this Info
        // type.
        InfoMsg.Type = MessageType.Info;
        InfoMsg.Visible = false;
        if (!IsPostBack)
        {
            //Inicializuojam medžio būseną
            ExpandedNodes.RemoveAll();
            // Built after the tree reset, so the first query reflects the cleared expansion state
            // rather than one left in Session from an earlier visit.
            dtSrcAccounts.SetSql(SqlMain());
            dtSrcYes.SetSql(SQLYes());
        }
    }

    void AccountsView_onFilterClick(Dictionary<string, IFilterControl> filterControls)
    {
        // With every node expanded, SqlMain drops the ParentId filter, so the filtered result
        // covers every tree level and not only the opened nodes.
        ExpandedNodes.AllExpanded = true;

        // showEmpty is true only when ddlYes has a value and ToBool returns true. An empty choice,
        // or a null from ToBool, gives false and keeps all accounts.
        bool showEmpty = (filter.FilterControls["ddlYes"] as FDropDownList).IsEmpty ? false: ((filter.FilterControls["ddlYes"] as FDropDownList).Value.ToBool() ?? false);
        dtSrcAccounts.SetSql(SqlMain(showEmpty));

        updGrdAccounts.Update();
    }

    //Salinam įrašą
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // CommandArgument carries the account Id. SqlDelete parses it with int.Parse, so a
            // non-numeric value throws FormatException and ends up in the catch below.
            string id = (sender as ImageButton).CommandArgument;
            DbServer.Main.Execute(SqlDelete(id));

            // Rebuilt with SqlMain(), which means showEmpty is false. After a delete the grid
            // therefore lists used accounts again even if the filter was hiding them.
            dtSrcAccounts.SetSql(SqlMain());
            rAccounts.DataBind();
        }
        catch (Exception ex)
        {
            InfoMsg.Visible = true;
            InfoMsg.Text = ex.Message;
        }
    }

    protected void TurnoverCleanup(object sender, EventArgs e)
    {
        try
        {
            DbServer.Main.Execute(TurnoverCleanup());

            InfoMsg.Visible = true;
            // Issue is the type used for success messages here; the catch keeps the Info type set
            // in Page_Load.
            InfoMsg.Type = MessageType.Issue;
            InfoMsg.Text = "Sąskaitų apyvartos panaikintos.";

        }
            catch (Exception ex)
        {
            InfoMsg.Visible = true;
            InfoMsg.Text = ex.Message;
        }
    }

    protected void TurnoverCommentsCleanup(object sender, EventArgs e)
    {
        try
        {
            DbServer.Main.Execute(TurnoverCommentsCleanup());

            InfoMsg.Visible = true;
            InfoMsg.Type = MessageType.Issue;
            InfoMsg.Text = "Sąskaitų apyvartu komentarai panaikinti.";
        }
        catch (Exception ex)
        {
            InfoMsg.Visible = true;
            InfoMsg.Text = ex.Message;
        }
    }

    // Šalina tuščias sąskaitas
    protected void EmptyAccountDelete(object sender, EventArgs e)
    {
        try
        {
            // Reuses the grid query with showEmpty true. Candidates are the accounts the recursive
            // CTE reaches that are not in UsedAccount. When the tree is not fully expanded, only
            // rows under expanded nodes are considered.
            DataTable dtEmptyAccount = DbServer.Main.GetDataTable(SqlMain(true));

            // Surenka sąskaitas su tėveniais į sąrašą
            var rows = dtEmptyAccount.Select().Select(row => new
            {
                Id = row["Id"].ToInt(),
                ParentId = row["ParentId"].ToInt()
            });
            // Ids that appear as a parent of any account; these are kept so no account
            // still having children is deleted.
            var parentAccounts = new HashSet<int>(
                DbServer.Main.GetDataTable("select distinct ParentId from Accounts where ParentId is not null")
                    .Select().Select(w => w["ParentId"].ToInt().Value).ToList());
            // parentAccounts covers the whole table, so roots (ParentId null) and any account with
            // children are never deleted. Example: if unused 10 has unused child 11 and nothing
            // else, only 11 is deleted; 10 is removed on a later run.
            var emptyAccounts = rows.Where(z => !parentAccounts.Contains(z.Id.Value) && z.ParentId != null);

            // Each account gets its own delete batch, so an exception stops the loop after the
            // batches already run.
            foreach (var row in emptyAccounts)
            {
                DbServer.Main.Execute(SqlDelete(row.Id.Value.ToString()));
            }

            InfoMsg.Visible = true;
            InfoMsg.Type = MessageType.Issue;
            InfoMsg.Text = "Sąskaitos be apyvartų ir korekcijų panaikintos.";
        }
        catch (Exception ex)
        {
            InfoMsg.Visible = true;
            InfoMsg.Text = ex.Message;
        }
    }

    private string TurnoverCleanup()
    {
        // Has no WHERE clause. It clears the stored balances, corrections and conclusion on every
        // account and zeroes every monthly debit/credit and currency amount; the comment columns
        // stay. The catch block re-raises the error with its line appended, so the C# catch can
        // show it.
        return string.Format(@"
begin try

    update Accounts set IntBalance = null,
				     ClnCorrectionD = null,
				     ClnCorrectionC = null,
				     EndBalance = null,
				     --TrnComment = null,
				     --AnlDtGnrComment = null,
				     --AnlDtRsnNtAdtComment = null,
				     AnlDtNtAdtSum = null,
				     FctChcUntCount = null,
				     --SlcClcComment = null,
				     SlcClcConclusion = null
    
    update AccMonthTrnDC set Debit = 0, Credit = 0
    update AccAnlData set CrcAmount = 0
end try
begin catch
    declare @ErrorMessage nvarchar(max), @ErrorSeverity int, @ErrorState int;
    select @ErrorMessage = ERROR_MESSAGE() + ' Line ' + cast(ERROR_LINE() as nvarchar(5)), @ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE();
   
    raiserror (@ErrorMessage, @ErrorSeverity, @ErrorState);
end catch
");
    }

    private string TurnoverCommentsCleanup()
    {
        // Clears only the comments; monthly debit/credit and currency amounts are kept in all
        // rows.
        return string.Format(@"
begin try

    update Accounts set 
				     TrnComment = null,
				     AnlDtGnrComment = null,
				     AnlDtRsnNtAdtComment = null,
				     SlcClcComment = null
				   
    --update AccMonthTrnDC set Debit = 0, Credit = 0
    --update AccAnlData set CrcAmount = 0
end try
begin catch
    declare @ErrorMessage nvarchar(max), @ErrorSeverity int, @ErrorState int;
    select @ErrorMessage = ERROR_MESSAGE() + ' Line ' + cast(ERROR_LINE() as nvarchar(5)), @ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE();
   
    raiserror (@ErrorMessage, @ErrorSeverity, @ErrorState);
end catch
");
    }

    //Salinam įrašą
private string SqlDelete(string id)
    {
        // Order matters. The account's own values are cleared first, then references to it from
        // Settings and from AccAnlData.CrcCrsAccountId are set to null. Its monthly and analytic
        // rows are deleted before the Accounts row, so nothing still points at the Id. int.Parse
        // ensures only an integer is inlined.
        return string.Format(@"
begin try

    update Accounts set IntBalance = null,
				     ClnCorrectionD = null,
				     ClnCorrectionC = null,
				     EndBalance = null,
				     TrnComment = null,
				     AnlDtGnrComment = null,
				     AnlDtRsnNtAdtComment = null,
				     AnlDtNtAdtSum = null,
				     FctChcUntCount = null,
				     SlcClcComment = null,
				     SlcClcConclusion = null
    where Id ={0};

    update Settings set SclScrPblAccountId =null where SclScrPblAccountId = {0};

    delete from AccMonthTrnDC where AccountId = {0};

    update AccAnlData set CrcCrsAccountId = null where CrcCrsAccountId = {0};

    delete from AccAnlData where AccountId = {0};

    delete from Accounts where Id = {0};
end try
begin catch
    declare @ErrorMessage nvarchar(max), @ErrorSeverity int, @ErrorState int;
    select @ErrorMessage = ERROR_MESSAGE() + ' Line ' + cast(ERROR_LINE() as nvarchar(5)), @ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE();
   
    raiserror (@ErrorMessage, @ErrorSeverity, @ErrorState);
end catch
", int.Parse(id));
    }

    //Pagrindinis sql rodomas puslapyje
    public string SqlMain()
    {
        // A call with no arguments binds to this overload rather than to the optional-parameter
        // one; both give showEmpty false.
        return SqlMain(false);
    }


    //Pagrindinis sql rodomas puslapyje
    public string SqlMain(bool showEmpty = false)
    {
        string filter = "";

        // This builds the filter for the recursive member. When fully expanded there is no filter.
        // Otherwise only children of the expanded Ids are walked, and with none expanded "where 1
        // = 2" leaves just the roots. Example: with IdList 3,8 the result holds the roots plus the
        // children of 3 and 8.
        if (!ExpandedNodes.AllExpanded)
        {
            string ids = ExpandedNodes.IdList;
            if (ids != "")
                filter = DomainHelpers.Arguments(" where T1.ParentId in ({0})", ids);
            else
                filter = " where 1 = 2";
        }

        string whereClause = "";

        if (showEmpty) // Pašalina sąskaitas kuriuos yra apyvarta
        {
            // This condition sits inside the recursive member, so a used account is skipped
            // together with its whole subtree. Roots from the anchor part always remain.
            whereClause = " and T1.Id not in (select Id from UsedAccount)";
        }
        // UsedAccount holds accounts with any nonzero stored value or nonzero monthly
        // debit/credit. FullCode joins codes with dots, so root 6 with child 1 gives 6.1. Both CTE
        // parts convert to varchar(30) so the recursive column types match; longer codes are cut.
        // The string sort puts 6.10 before 6.2. [Group] is 1 when the account has a child.
        return DomainHelpers.Arguments(@"
	            with  UsedAccount (Id) as
				(
                
	                 select distinct Id
                     from
                     (
	                    select  Id 
                        from Accounts 
                        where isnull(IntBalance,0) <> 0 or
	                        isnull(ClnCorrectionD,0) <> 0 or
	                        isnull(ClnCorrectionC,0) <> 0 or
	                        isnull(EndBalance,0) <> 0 or
		                    isnull(AnlDtNtAdtSum,0) <> 0 or
	                        isnull(FctChcUntCount,0) <> 0
	                    union all    
                        select AccountId 
                        from AccMonthTrnDC 
                        where isnull(Debit,0) <> 0 or
		                    isnull(Credit,0) <> 0
                    ) A

                ),
                FullCode (Id, ParentId, FllCode) as
				(
					select Id, ParentId, convert(varchar(30), Code)
					from Accounts
					where ParentId is null
					union all
					select T1.Id, T1.ParentId, convert(varchar(30), T2.FllCode + '.' + T1.Code)
					from Accounts T1
						join FullCode T2 on T2.Id = T1.ParentId
					{0}
                    {1}
				)
                select T1.Id, T1.ParentId,
					(select cast(sign(count(Id)) as bit) from Accounts where T1.Id = ParentId) as [Group],
					T1.Code, T2.FllCode, T1.No, T1.Name, T1.Accumulative, T1.Debit, T1.AccAnlDtTypeId,
					T1.Crossable, T1.SgnDstEvaluationId, T1.AdtFieldId, T1.BlnProfitId, T3.Description AcnAnlDtType, T4.Description AdtField,
					T5.FllCode + ' - ' + T5.Name BlnProfit, T6.Name SgnDstEvaluations
				from Accounts T1
					join FullCode T2 on T2.Id = T1.Id
					left join AccAnlDtTypes T3 on T1.AccAnlDtTypeId = T3.Id
					left join AdtFields T4 on T1.AdtFieldId = T4.Id
					left join vwAllBlnProfit T5 on T1.BlnProfitId = T5.Id
					left join SgnDstEvaluations T6 on T1.SgnDstEvaluationId = T6.Id
				order by T2.FllCode
            ", filter, whereClause);
    }

    private string SQLYes()
    {
        return @"
				select -1 value, '' text, '0' Sort
				union all
				select 1 Id, 'Taip', '1'
			";
    }

    /// <summary>
    /// Created on first use and kept in Session under this page's key, so the expansion state
    /// survives postbacks. Two open copies of this page in one session share it.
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

    public Repeater MainRepeater
    {
        get { return rAccounts; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcAccounts; }
    }
}
