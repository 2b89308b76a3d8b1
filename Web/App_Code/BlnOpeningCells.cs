/*
 * Supplies cell values for a grid through IFieldRefresh, choosing a handler by the name in the
 * cell's CallFunction. WriteData runs two queries and keeps their results in instance fields.
 * ReadData and ReadFooter then read from those cached tables, so WriteData must run first on the
 * same instance, or reads return an empty string. One query gives per-node figures for a BlnProfit
 * hierarchy. The other gives totals per Type.
 */
using System;
using System.Linq;
using System.Data;
using LantaVio;
using log4net;
using System.Collections.Generic;

public class BlnOpeningCells : IFieldRefresh
{
	/// <summary>
	/// Maps each CallFunction name to a handler bound to this instance, so every handler shares the
	/// cached tables below.
	/// </summary>
	private Dictionary<string, CalcCellValue> listValueFunctions;
	/// <summary>
	/// Result of SQLMainItems, one row per BlnProfit node keyed by Id; null until WriteData
	/// succeeds.
	/// </summary>
	private DataTable BlnOpeningItemsTable;
	/// <summary>
	/// Result of SQLMain, one row per Type; null until WriteData succeeds.
	/// </summary>
	private DataTable BlnOpeningTable;

	public BlnOpeningCells()
	{
		this.listValueFunctions = new Dictionary<string, CalcCellValue>();
		this.listValueFunctions.Add("WriteData", new CalcCellValue(this.WriteData));
		this.listValueFunctions.Add("ReadData", new CalcCellValue(this.ReadData));
		this.listValueFunctions.Add("ReadFooter", new CalcCellValue(this.ReadFooter));
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException when CallFunction is not one of the three
	/// registered names, and names must match case exactly.
	/// </summary>
	public CalcCellValue CalcCellValue(CellAttributes attributes)
	{
		return listValueFunctions[attributes.CallFunction];
	}

	public string WriteData(CellAttributes atributes)
	{
		try
		{
			// Both tables are reloaded on each call, replacing earlier results.
			BlnOpeningItemsTable = DbServer.Main.GetDataTable(this.SQLMainItems());
			BlnOpeningTable = DbServer.Main.GetDataTable(this.SQLMain());
		}
		catch
		{
			// If either query throws, both caches are cleared together, so readers never mix a
			// fresh table with a stale one; later reads then return "".
			BlnOpeningItemsTable = BlnOpeningTable = null;
		}

		// Returns null whether or not loading succeeded; its effect is only the cached tables.
		return null;
	}

	public string ReadData(CellAttributes atributes)
	{
		if (BlnOpeningItemsTable != null)
		{
			DataTable table = BlnOpeningItemsTable;
			foreach (DataRow row in table.Rows)
			{
				// Ids are compared as strings in a linear scan, and the first match wins. The
				// value in the column named by ColumnId is passed to FormatExpression; for
				// example, a format of "{0:N2}" turns 1234.5 into 1,234.50 under an English
				// culture.
				if (row["Id"].ToString() == atributes.RowId.ToString())
				{
					return string.Format(atributes.FormatExpression, row[atributes.ColumnId]);
				}
			}
			// No row with that Id gives an empty string, the same as when nothing has been loaded.
			return "";
		}
		return "";
	}

	public string ReadFooter(CellAttributes atributes)
	{
		if (BlnOpeningTable != null)
		{
			DataTable table = BlnOpeningTable;
			foreach (DataRow row in table.Rows)
			{
				// Matches on the Type column rather than Id, because SQLMain returns one total row
				// per Type.
				if (row["Type"].ToString() == atributes.RowId.ToString())
				{
					return string.Format(atributes.FormatExpression, row[atributes.ColumnId]);
				}
			}
			return "";
		}
		return "";
	}

	/// <summary>
	/// Turnovers adds yearly debit and credit sums and corrections to each account's opening
	/// balance: IntBalance 100, SumDebit 40 and SumCredit 10 give RmnLstDay 150. The inner join to
	/// YearTurnover drops accounts with no rows in accMonthTrnDC. The final select joins X and Y
	/// with inner joins, so a Type appears only if both have it. Types other than 0 have their sign
	/// flipped before Dfr is taken: Type 1 with LstYrFnnDtSum 500 and IntBalance 480 gives -500,
	/// -480 and Dfr -20. Type 2 is excluded.
	/// </summary>
	private string SQLMain()
	{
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
	/// BlnProfitTmp builds each node's code, joining it to its parent's code with '.' when CodeType
	/// is 0, and builds a sort key from 1000 + No * 10 per level. SortTmp always uses 1000, but
	/// Sort uses 1001 when SortType is non-zero. A root with No 3 then sorts as "0$1031", after its
	/// children "0$1030$…", so it follows its subtree instead of leading it. The four-digit keys
	/// keep string order numeric for No up to 899.
	/// </summary>
	private string SQLMainItems()
	{
		// SubBlnProfit gives each node a path of ids such as "5$12$". AllSubBlnProfit pairs a node
		// with every node whose path starts with its own, itself included. The trailing '$' stops
		// "5$" from matching "51$". X and Y then sum account balances and LstYrFnnDtSum over each
		// subtree. Their left joins leave IntBalance, and so Dfr, null for nodes with no linked
		// accounts.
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
					select T1.Id, T2.Code FllCode, T1.Name, T1.Debit, T1.Type, T1.Accumulative,
						Y.LstYrFnnDtSum * case when T1.Type = 0 then 1 else -1 end LstYrFnnDtSum,
						X.IntBalance * case when T1.Type = 0 then 1 else -1 end IntBalance,
						(Y.LstYrFnnDtSum * case when T1.Type = 0 then 1 else -1 end) - (X.IntBalance  * case when T1.Type = 0 then 1 else -1 end) Dfr
					from BlnProfit T1
						join BlnProfitTmp T2 on T1.Id = T2.Id
						left join X on T1.Id = X.Id
						left join Y on T1.Id = Y.Id
					where T1.Type <> 2
					order by T2.Sort
			";
	}
}
