/*
 * Shows an opening balance comparison as a two-level report. SqlMain gives one row per report
 * type, and each of those rows gets a nested data source whose SQL comes from SqlItem, filtered by
 * that row's Type and by the expanded nodes of a Tree kept in Session. While rows bind, the client
 * ids of three cells from each outer row and each accumulative item row are collected in
 * fieldControlGroupId, and each non-accumulative item row lists the ids collected so far in its
 * RelatedFields. The outer ItemDataBound must set type before it calls SqlItem, and binding order
 * decides which ids a later row sees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Profile;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;
using Expander;

public partial class BlnOpening : AddPage, IExpandablePage
{
    /// <summary>
    /// Taken from Session when present, otherwise started empty; ids are added in binding order.
    /// </summary>
    private List<string> fieldControlGroupId;
    /// <summary>
    /// Type of the outer row being bound, written by rptBlnOpening_ItemDataBound and read by
    /// SqlItem as its {0} argument.
    /// </summary>
    private int type;
    private string treeSessionKey;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The key has to be set before ExpandedNodes is read, which is why Page_Load sets it
        // first.
        treeSessionKey = "Tree BlnOpening";

        if (Session["fieldControlGroupId"]!=null){
            fieldControlGroupId = (List<string>)Session["fieldControlGroupId"];
        }
        else{
        fieldControlGroupId = new List<string>();
        }

        if (IsPostBack == false)
        {
            // Only on first load is the expanded set cleared, the main SQL set and CellsData given
            // a new BlnOpeningCells; postbacks skip all three.
            ExpandedNodes.RemoveAll();
            dtSrcBlnOpening.SetSql(SqlMain());
            CellsData = new BlnOpeningCells();
        }
    }

    protected void rptBlnOpening_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {

        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            // type must be set here, before SqlItem runs below, because the nested query filters
            // on it.
            type = (int)(e.Item.DataItem as DataRowView).Row["Type"];
            LantaVio.Cell fnnDtSum = (LantaVio.Cell)(object)e.Item.FindControl("fcLstYrFnnDtSum");
            LantaVio.Cell rmnDif = (LantaVio.Cell)(object)e.Item.FindControl("fcRemainderDiff");
            LantaVio.Cell Dif = (LantaVio.Cell)(object)e.Item.FindControl("fcDiff");
            SqlDataSource sqlItems = e.Item.FindControl("dtSrcBlnOpeningItems") as SqlDataSource;

            fieldControlGroupId.Add(fnnDtSum.FldClientID.ToString());
            fieldControlGroupId.Add(rmnDif.FldClientID.ToString());
            fieldControlGroupId.Add(Dif.FldClientID.ToString());

            // Each outer row's nested source gets its own SQL, built from this row's type and the
            // current expanded nodes.
            sqlItems.SetSql(SqlItem());
        }
    }
    protected void rptBlnOpeningItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            LantaVio.Cell fnnDtSum = (LantaVio.Cell)(object)e.Item.FindControl("fcLstYrFnnDtSum");
            LantaVio.Cell rmnDif = (LantaVio.Cell)(object)e.Item.FindControl("fcRemainderDiff");
            LantaVio.Cell Dif = (LantaVio.Cell)(object)e.Item.FindControl("fcDiff");

            // Accumulative rows only add their ids. Every other row appends to RelatedFields its
            // own id, then "#" plus each collected id, then its remainder and difference ids. With
            // collected ids a, b and c and own ids x, r and d, an empty RelatedFields becomes
            // x#a#b#c#r#d.
            bool accumulative = (bool)(e.Item.DataItem as DataRowView).Row["Accumulative"];

            if (accumulative)
            {
                fieldControlGroupId.Add(fnnDtSum.FldClientID.ToString());
                fieldControlGroupId.Add(rmnDif.FldClientID.ToString());
                fieldControlGroupId.Add(Dif.FldClientID.ToString());
            }
            else
            {
                fnnDtSum.RelatedFields += fnnDtSum.FldClientID;

                foreach (string item in fieldControlGroupId)
                {
                    fnnDtSum.RelatedFields += "#" + item;
                }

                fnnDtSum.RelatedFields += "#" + rmnDif.FldClientID + "#" + Dif.FldClientID;
            }
        }
    }

    public string SqlMain()
    {
        // Per account, Turnovers derives the last-day balance as IntBalance + SumDebit +
        // SumCredit, then the same after client corrections, then after corrections from this
        // account and from other accounts (the latter negated), and finally the difference from
        // EndBalance. Accounts with no rows in accMonthTrnDC drop out through the inner join. The
        // final select sums last-year data and initial balances per Type, flips both signs for
        // every Type except 0, and leaves out Type 2. For Type 1 with sums 100 and 80 it yields
        // -100, -80 and a Dfr of -20.
        return @"
			with YearTurnover (AccountId, SumDebit, SumCredit) as
			(
				select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
				from accMonthTrnDC
				group by AccountId
			),
			ThisAccountCorrections (AccountId, CrcAmount) as
			(
				select AccountId, sum(isnull(CrcAmount, 0))
				from AccAnlData
				group by AccountId
			),
			OtherAccountCorrections (CrcCrsAccountId, CrcAmount) as
			(
				select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
				from AccAnlData
				group by CrcCrsAccountId
			),
			Turnovers
			(
				Id, Debit, YrDebitSum, YrCreditSum, YrSumDfr, IntBalance, EndBalance, ClnCorrectionsD, ClnCorrectionsC, ClnCorrectionsDfr,
				AnlDtNtAdtSum, TrnComment, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, DfrAftCorrections
			) as
			(
				select T1.Id, T1.Debit, T2.SumDebit, T2.SumCredit, T2.SumDebit + T2.SumCredit, isnull(T1.IntBalance, 0), isnull(T1.EndBalance, 0),
					isnull(T1.ClnCorrectionD, 0), isnull(T1.ClnCorrectionC, 0), isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
					isnull(T1.AnlDtNtAdtSum, 0), T1.TrnComment, 
					isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit,	-- Likutis audituojamų metų paskutinei dienai 
					isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
					isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
					isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
					isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
					isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
				from Accounts T1 
					join YearTurnover T2 on T1.Id = T2.AccountId
					left join ThisAccountCorrections T3 on T1.Id = T3.AccountId
					left join OtherAccountCorrections T4 on T1.Id = T4.CrcCrsAccountId
			),
			X(Type, LstYrFnnDtSum) as
			(
				select Type, sum(isnull(LstYrFnnDtSum, 0))
				from BlnProfit
				group by Type
			),
			Y(Type, IntBalance) as
			(
				select T2.Type, sum(isnull(T3.IntBalance, 0))
				from Accounts T1
					join BlnProfit T2 on T1.BlnProfitId = T2.Id
					join Turnovers T3 on T1.Id = T3.Id
				group by Type
			)
			select T1.Type, T1.Description, X.LstYrFnnDtSum * case T1.Type when 0 then 1 else -1 end LstYrFnnDtSum,
				 Y.IntBalance * case T1.Type when 0 then 1 else -1 end IntBalance,
				(X.LstYrFnnDtSum  * case T1.Type when 0 then 1 else -1 end - Y.IntBalance * case T1.Type when 0 then 1 else -1 end) Dfr 
			from vwAllReportsParts T1
				join X on T1.Type = X.Type
				join Y on T1.Type = Y.Type
			where T1.Type <> 2
        ";
    }
    /// <summary>
    /// Builds the item query for the current type. BlnProfitTmp gives each node its full code and
    /// sort path, and SubBlnProfit with AllSubBlnProfit pairs every node with its whole subtree. X
    /// and Y total the IntBalance of linked accounts and the LstYrFnnDtSum over that subtree.
    /// [Group] is 1 when the node has children, and signs flip for every Type except 0, as in
    /// SqlMain.
    /// </summary>
    public string SqlItem()
    {
        // filterStr goes into the recursive member of BlnProfitTmp as {1}, so root nodes are never
        // removed by it, and a child appears only when its parent was kept.
        string filterStr="";

        // With every node expanded no filter is added. Otherwise only children of expanded nodes
        // are kept, and an empty id list becomes 1 = 2, so no child row passes.
        if (!ExpandedNodes.AllExpanded)
        {
            string idList; 

            idList = ExpandedNodes.IdList;

            if (idList != "")
                filterStr = " where BlnProfit.ParentId in ({0})".Arguments(idList);
            else
                filterStr = " where 1 = 2";
        }

        // The sort path is Type followed by one segment per level, 1000 + No*10. A node whose
        // SortType is not 0 uses 1001 + No*10 for its own key, while its children build on the
        // 1000 form, so it sorts after them: with No 1 it gets T$1011 and its children T$1010$….
        // Segments stay four digits while No is below 900, so text order follows No. The mark of a
        // node is its id chain from the root, each id followed by "$" (such as 3$7$12$); that
        // trailing "$" keeps 3$ from matching 31$.
        return @"
                with YearTurnover (AccountId, SumDebit, SumCredit) as
					(
						select AccountId, sum(isnull(Debit, 0)), sum(isnull(Credit, 0))
						from accMonthTrnDC
						group by AccountId
					),
					ThisAccountCorrections (AccountId, CrcAmount) as
					(
						select AccountId, sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by AccountId
					),
					OtherAccountCorrections (CrcCrsAccountId, CrcAmount) as
					(
						select CrcCrsAccountId, -sum(isnull(CrcAmount, 0))
						from AccAnlData
						group by CrcCrsAccountId
					),
					Turnovers
					(
						Id, Debit, YrDebitSum, YrCreditSum, YrSumDfr, IntBalance, EndBalance, ClnCorrectionsD, ClnCorrectionsC, ClnCorrectionsDfr,
						AnlDtNtAdtSum, TrnComment, RmnLstDay, RmnAftClnCrrAdtTime, RmnAftCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, DfrAftCorrections
					) as
					(
						select T1.Id, T1.Debit, T2.SumDebit, T2.SumCredit, T2.SumDebit + T2.SumCredit, isnull(T1.IntBalance, 0), isnull(T1.EndBalance, 0),
							isnull(T1.ClnCorrectionD, 0), isnull(T1.ClnCorrectionC, 0), isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0),
							isnull(T1.AnlDtNtAdtSum, 0), T1.TrnComment, 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit,	-- Likutis audituojamų metų paskutinei dienai 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0), -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0),  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
							isnull(T3.CrcAmount, 0),	-- Iš tikrinamos srities 
							isnull(T4.CrcAmount, 0),	-- Iš kitų sričių 
							isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
						from Accounts T1 
							join YearTurnover T2 on T1.Id = T2.AccountId
							left join ThisAccountCorrections T3 on T1.Id = T3.AccountId
							left join OtherAccountCorrections T4 on T1.Id = T4.CrcCrsAccountId
					),
					BlnProfitTmp(Id, ParentId, [Level], Code, Sort, SortTmp) as
					(
						select Id, ParentId, 0, convert(varchar(100), Code), 
							case BlnProfit.SortType
								when 0 then convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
								else convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1001 + No * 10))
							end, 
							convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
						from BlnProfit
						where ParentId is null
						
						union all
							
						select BlnProfit.Id, BlnProfit.ParentId, BlnProfitTmp.[Level] + 1, 
							case BlnProfit.CodeType
								when 0 then convert(varchar(100), BlnProfitTmp.Code + '.' + BlnProfit.Code)
								else convert(varchar (100), BlnProfit.Code)
							end,
							case BlnProfit.SortType
								when 0 then convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
								else convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1001 + No * 10))
							end,
							convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
						from BlnProfit inner join BlnProfitTmp on BlnProfit.ParentId = BlnProfitTmp.Id
                        {1}
					),
					SubBlnProfit (ParentId, Id, mark) as
					(
						select null, Id, convert(varchar(100), convert(varchar(100), id) + '$')
						from BlnProfit
						where ParentId is null

						union all

						select T2.ParentId, T2.Id, convert(varchar(100),T1.mark + convert(varchar(100), T2.id) + '$')
						from SubBlnProfit T1 inner join BlnProfit T2 on T1.Id = T2.ParentId			
					),
					AllSubBlnProfit (Id, ParentId, SubId, SubPrnId) as
					(
						select T2.Id, T2.ParentId, T1.Id, T1.ParentId
						from SubBlnProfit T1 
							join SubBlnProfit T2 on T1.mark like T2.mark + '%'
					),
					X(Id, IntBalance) as
					(
						select T1.Id, sum(isnull(T4.IntBalance, 0))
						from AllSubBlnProfit T1
							join BlnProfit T2 on T1.SubId = T2.Id
							join Accounts T3 on T2.Id = T3.BlnProfitId		
							join Turnovers T4 on T3.Id = T4.Id
						group by T1.Id
					),
					Y(Id, LstYrFnnDtSum) as
					(
						select T1.Id, sum(isnull(T2.LstYrFnnDtSum, 0))
						from AllSubBlnProfit as T1
							join BlnProfit as T2 on T1.SubId = T2.Id
						group by T1.Id
					)
					select T1.Id,T1.ParentId,
                        (select cast(sign(count(Id)) as bit)  from BlnProfit where T1.Id=ParentId) as [Group],
                        T2.Code FllCode, T1.Name, T1.Debit, T1.Type, T1.Accumulative,
						Y.LstYrFnnDtSum * case when T1.Type = 0 then 1 else -1 end LstYrFnnDtSum,
						X.IntBalance * case when T1.Type = 0 then 1 else -1 end IntBalance,
						(Y.LstYrFnnDtSum * case when T1.Type = 0 then 1 else -1 end) - (X.IntBalance  * case when T1.Type = 0 then 1 else -1 end) Dfr
					from BlnProfit T1
						join BlnProfitTmp T2 on T1.Id = T2.Id
						left join X on T1.Id = X.Id
						left join Y on T1.Id = Y.Id
					where T1.Type = {0}
					order by T2.Sort".Arguments(type, filterStr);
    }
    #region IExpandablePage Members

    /// <summary>
    /// Created on first read and kept in Session under treeSessionKey, so the expanded state
    /// survives postbacks.
    /// </summary>
    public Tree ExpandedNodes
    {
        get {
            if (Session[treeSessionKey] == null)
                Session[treeSessionKey] = new Tree();

            return Session[treeSessionKey] as Tree; 
            }
    }

    /// <summary>
    /// Exposes the outer repeater and its data source through IExpandablePage.
    /// </summary>
    public Repeater MainRepeater
    {
        get { return rptBlnOpening; }
    }

    public SqlDataSource MainDataSource
    {
        get { return dtSrcBlnOpening; }
    }

    #endregion
}
