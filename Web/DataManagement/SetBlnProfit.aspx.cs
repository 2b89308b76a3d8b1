/*
 * Shows the Settings row, with readable names for the BlnProfit nodes and the account it points
 * to. SQLMain rebuilds the BlnProfit tree to get each node's full code. It then collects in Q the
 * code and name of each node that one of six Settings columns refers to, and adds the account
 * named by SclScrPblAccountId. Finally it looks up a name in Q for each of the six BlnProfit ids.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class DataManagement_SetBlnProfit : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {    
        // Set on every request, so the data source always reads the settings as they are now.
        dtSrcSettings.SetSql(SQLMain());
    }

    private string SQLMain()
    {
        // BlnProfitTree repeats the code and sort logic of the BlnProfit list page, but only its
        // Code column is used here. Q joins that code with ' - ' and the node's name, and the
        // account part does the same with the account's No and Name.
        return @"
            with BlnProfitTree(Id, ParentId, [Level], Code, Sort, SortTmp)
			as
			(
				select Id, ParentId, 0, convert(nvarchar(20), Code), 
					case BlnProfit.SortType when 0 then convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
											else convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1001 + No * 10)) end, 
					convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
				from BlnProfit
				where ParentId is null
				
				union all
					
				select T1.Id, T1.ParentId, T2.[Level] + 1, case T1.CodeType when 0 then convert(nvarchar(20), T2.Code + '.' + T1.Code) else T1.Code end,
					case T1.SortType when 0 then convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
											else convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1001 + No * 10)) end,
				convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
				from BlnProfit T1
					join BlnProfitTree T2 on T1.ParentId = T2.Id
			),
			FullCode(Id, FllCode) as
			(
				select Id, FllCode
				from vwAccountsTree
				where vwAccountsTree.Id = Id
			),
			Q(Id, Name) as
			(
				select T1.Id, T1.Code + ' - ' + T2.Name FllName
				from BlnProfitTree T1
					join BlnProfit T2 on T2.Id = T1.Id
				where exists
				(
					select *
					from Settings
					where 
						SlsIncBlnProfitId = T1.Id
						or SlsCstBlnProfitId = T1.Id
						or SlsExpBlnProfitId = T1.Id
						or AdmExpBlnProfitId = T1.Id
	                    or OthActBlnProfitId = T1.Id
						or FnsInvActBlnProfitId = T1.Id
					
				)

				union all

				select convert(varchar(max), T1.Id), T1.No + ' - ' + T1.Name
				from Accounts T1
					join FullCode T2 on T2.Id = T1.Id
				where T1.Id = (select SclScrPblAccountId from Settings)
			)
			select SlsIncBlnProfitId, SlsCstBlnProfitId, SlsExpBlnProfitId, AdmExpBlnProfitId, OthActBlnProfitId, FnsInvActBlnProfitId, SclScrPblAccountId,
				(select Name from Q where Id = SlsIncBlnProfitId) SlsIncBlnProfit,
				(select Name from Q where Id = SlsCstBlnProfitId) SlsCstBlnProfit,
				(select Name from Q where Id = SlsExpBlnProfitId) SlsExpBlnProfit,
				(select Name from Q where Id = AdmExpBlnProfitId) AdmExpBlnProfit,
                (select Name from Q where Id = OthActBlnProfitId) OthActBlnProfit,
				(select Name from Q where Id = FnsInvActBlnProfitId) FnsInvActBlnProfit--,
                --(select Name from Q where Id = SclScrPblAccountId) SclScrExpAccount
			from settings
        ";
    }
}
