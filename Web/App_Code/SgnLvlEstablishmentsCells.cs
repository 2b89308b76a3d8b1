/*
 * Supplies the text for report cells chosen by function name: the constructor maps each
 * CallFunction name to one of five handlers, and CalcCellValue returns the handler for a cell's
 * attributes. On the first call, WriteData fills FirstTable and then SecondTable from the
 * repository. The second query takes two averages read off the first table, so the order of the
 * two loads matters. The two read handlers return empty text until that load has run. Sum1 and
 * Sum2 format a repository value computed over a FirstTable column. Two static builders hold the
 * T-SQL text for the two result sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Torbeto.Repository.MsSql;
using Torbeto.Domain;
using LantaVio;

/// <summary>
/// Implements IFieldRefresh, so callers obtain the per-cell handlers through CalcCellValue rather
/// than calling the methods directly.
/// </summary>
public class SgnLvlEstablishmentsCells : IFieldRefresh
{
	/// <summary>
	/// Keys are the names a cell gives in CellAttributes.CallFunction. Lookup is exact and
	/// case-sensitive, so a cell naming "sum1" finds no handler.
	/// </summary>
	Dictionary<string, CalcCellValue> listValueFunctions;

	/// <summary>
	/// Holds null until LoadData runs, and is replaced on every later load. ReadDataFirstTable,
	/// Sum1, Sum2 and the SecondTable load all read it.
	/// </summary>
	public System.Data.DataTable FirstTable {get; set;}
	/// <summary>
	/// Built from averages of FirstTable columns, so it is only meaningful after FirstTable has
	/// been loaded in the same LoadData call.
	/// </summary>
	public System.Data.DataTable SecondTable { get; set; }

	/// <summary>
	/// One repository instance per object, shared by LoadData, Sum1 and Sum2.
	/// </summary>
	SignLevelEstablishmentsRepository r = new SignLevelEstablishmentsRepository();

	public SgnLvlEstablishmentsCells()
    {
		// Each entry wraps an instance method, so the handlers act on this object's FirstTable and
		// SecondTable.
		listValueFunctions = new Dictionary<string, CalcCellValue>()
		{
			{ "WriteData", new CalcCellValue(WriteData) },
			{ "ReadDataFirstTable", new CalcCellValue(ReadDataFirstTable) },
			{ "ReadDataSecondTable", new CalcCellValue(ReadDataSecondTable) },
			{ "Sum1", new CalcCellValue(Sum1) },
			{ "Sum2", new CalcCellValue(Sum2) }
		};
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unknown CallFunction name throws KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    public CalcCellValue CalcCellValue( CellAttributes attributes)
    {
		return listValueFunctions[attributes.CallFunction];
    }

	/// <summary>
	/// Loads FirstTable, then computes the averages of its IntSgnLvlAmount and FnlSgnLvlAmount
	/// columns, then loads SecondTable from them. Swapping the two assignments would compute the
	/// averages from the previous table, or from null on the first load.
	/// </summary>
	public void LoadData()
	{
		try
		{ 
			FirstTable = r.GetFirstTable();
			SecondTable = r.GetSecondTable(r.GetIntAverage(FirstTable, "IntSgnLvlAmount"), r.GetFnlAverage(FirstTable, "FnlSgnLvlAmount"));
		} catch (Exception e) {
			// Rethrows as a plain Exception that keeps only the message. Callers cannot catch the
			// repository's specific exception type or see its inner exception.
			throw new Exception(e.Message);
		}
	}

	/// <summary>
	/// Acts as the loading trigger for a cell render. It reloads only when the cell reports
	/// IsFirstCall, so later cells reuse the tables already held.
	/// </summary>
	public string WriteData(CellAttributes attributes)
    {
		try
		{ 
			if (attributes.IsFirstCall)
			{
				LoadData();
			}
		} catch (Exception e) {
			throw new Exception(e.Message);
		}
		// Null means this cell contributes no text of its own.
		return null;

	}
	
	/// <summary>
	/// Finds the first FirstTable row whose Id matches the cell's RowId and formats that row's
	/// ColumnId value. Both sides are compared as strings, so Id 7 matches RowId 7 whatever their
	/// numeric types. With FormatExpression "{0:N2}" and a value of 1234.5, the result is
	/// "1,234.50" under an en-US culture; the output depends on the current culture.
	/// </summary>
	public string ReadDataFirstTable(CellAttributes attributes) 
	{
		if (FirstTable != null)
		{
			foreach (DataRow row in FirstTable.Rows)
			{
				if (row["Id"].ToString() == attributes.RowId.ToString())
				{
					return    String.Format(attributes.FormatExpression, row[attributes.ColumnId]);
				}
			} 
			// No matching row gives empty text; this is the same result as an unloaded table.
			return "";
		} 
		else
		{
			return "";
		}
	}

	/// <summary>
	/// Same lookup and formatting as ReadDataFirstTable, but over SecondTable.
	/// </summary>
	public string ReadDataSecondTable(CellAttributes attributes) 
	{
		if (SecondTable != null)
		{
			foreach (DataRow row in SecondTable.Rows)
			{
				if (row["Id"].ToString() == attributes.RowId.ToString())
				{
					return   String.Format(attributes.FormatExpression, row[attributes.ColumnId]);
				}
			} 
			// No matching row gives empty text.
			return "";
		} 
		else
		{
			return "";
		}
	}

    /// <summary>
    /// Formats the repository's GetIntAverage result for the cell's column of FirstTable, not of
    /// SecondTable. A null result gives empty text, so the cell stays blank.
    /// </summary>
    public string Sum1(CellAttributes attributes)
    {
		decimal? sum = r.GetIntAverage(FirstTable, attributes.ColumnId);
		if (sum.HasValue)
		{
			return String.Format(attributes.FormatExpression, sum);
		}
		else 
		{
			return "";
		}
    }

	/// <summary>
	/// Same as Sum1, but uses GetFnlAverage.
	/// </summary>
	public string Sum2(CellAttributes attributes)
	{
		decimal? sum = r.GetFnlAverage(FirstTable, attributes.ColumnId);
		if (sum.HasValue)
		{
			return String.Format(attributes.FormatExpression, sum);
		}
		else
		{
			return "";
		}
	}


	/// <summary>
	/// First reads four rate settings from Settings, with nulls as 0. It then gathers per-account
	/// amounts from opening balance, client corrections, monthly debits and credits, and AccAnlData
	/// corrections, which are added to AccountId and negated on CrcCrsAccountId. These are grouped
	/// by BlnProfitId and rolled recursively from leaf rows up to their parents. Q then totals the
	/// amounts before and after corrections per SgnLvlGroupId, flipping the sign where Debit is 0.
	/// Rows come out in the fixed QDebitCredit order: group 2, 1, 4, 3. For example,
	/// RmnAftCrrAdtTime -10000 with FnlSgnLvlRate 0.02 gives FnlSgnLvlAmount 200.00. An error rate
	/// of 0.5 then gives 100.00, and a minimum rate of 0.1 gives 10.00.
	/// </summary>
	static string SQLFirstTable()
	{
		return $@"
	            declare @SgnLvlIntPrmErrRate dtPercent, @SgnLvlIntMinPrmErrRate dtPercent,
					    @SgnLvlFnlPrmErrRate dtPercent, @SgnLvlFnlMinPrmErrRate dtPercent

				select @SgnLvlIntPrmErrRate = isnull(SgnLvlIntPrmErrRate, 0), @SgnLvlIntMinPrmErrRate = isnull(SgnLvlIntMinPrmErrRate, 0),
					@SgnLvlFnlPrmErrRate = isnull(SgnLvlFnlPrmErrRate, 0), @SgnLvlFnlMinPrmErrRate = isnull(SgnLvlFnlMinPrmErrRate, 0)
				from Settings;

         		with QAmounts (AccountId, AmountBefore, AmountCorections) as -- sumos pries audito korekcijas ir korekcijos
				(
					-- sumos pries korekcijas
					select Id, IntBalance, 0
					from Accounts

					union all

					select Id, ClnCorrectionD, 0
					from Accounts

					union all		

					select Id, ClnCorrectionC, 0
					from Accounts

					union all

					select AccountId, Debit, 0
					from accMonthTrnDC

					union all

					select AccountId, Credit, 0
					from accMonthTrnDC
					union all

					--korekcijos
					select AccountId, 0, CrcAmount
					from AccAnlData

					union all		

					select CrcCrsAccountId, 0, -CrcAmount
					from AccAnlData
				),

				QAccData (Id, AmountBefore, AmountCorections) as -- Agreguotos saskaitu sumos ir agreguotos korekciju sumos
				(
					select T2.BlnProfitId, sum(T1.AmountBefore), sum(T1.AmountCorections)	
					from QAmounts T1
						join Accounts T2 on T2.Id = T1.AccountId
					where T2.BlnProfitId is not null 
					group by T2.BlnProfitId
				),	

				QBlnProfitModifiedTmp (Id, ParentId, ClnBlnBfrAdtSum) as -- BlnProfit ivertinus aritmetines eilutes
				(
					--BlnProfit modifikuotos isskaiciuojamos eilutes 
					select T2.Id, T1.Id ParentId, T2.ClnBlnBfrAdtSum
					from vwBlnProfitCalcTree T0 
						join BlnProfit T1 on T0.ParentCode = T1.Code  
						join BlnProfit T2 on T0.Code = T2.Code
					where T1.Type = T2.Type
						and T2.ParentId is null

					union all

					select Id, ParentId, ClnBlnBfrAdtSum 
					from BlnProfit
					where Code not in (select Code from vwBlnProfitCalcTree)
						or ParentId is not null
				),

				QBlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, [Group]) as
				(
					select Id, ParentId, ClnBlnBfrAdtSum, (select cast(sign(count(Id)) as bit) from QBlnProfitModifiedTmp where T.Id = ParentId)
					from  QBlnProfitModifiedTmp T
				),

				QBlnDataTemp (Id, AmountBefore, AmountCorections, ClnBlnBfrAdtSum) as -- BlnProfit sumu dedamosios
				(
					--accounts agreguotos sumos ir BlnProfit sumos
					select T2.Id, T1.AmountBefore, T1.AmountCorections, T2.ClnBlnBfrAdtSum
					from QBlnProfitModified T2
						left join QAccData T1 on T1.Id = T2.Id 
					where T2.[Group] = 0

					union all
					
					select T1.ParentId Id, T2.AmountBefore , T2.AmountCorections , convert(numeric (12, 2), T2.ClnBlnBfrAdtSum)
					from QBlnProfitModified T1 
						join QBlnDataTemp T2 on T2.Id = T1.Id
				),

				QBlnData (Id, AmountBefore, AmountCorections,ClnBlnBfrAdtSum) as -- BlnProfit agreguotos sumos
				(
					select Id,  isnull(sum(AmountBefore), 0), isnull(sum(AmountCorections), 0), isnull(sum(ClnBlnBfrAdtSum), 0)
					from QBlnDataTemp
					group by Id
				),

				Q (SgnLvlGroupId, RmnAftCrrAdtTime) as
				(

					select T1.SgnLvlGroupId, convert(numeric(12, 2), sum((T2.AmountBefore + T2.AmountCorections) * case T1.Debit when 0 then -1 else 1 end))
					from BlnProfit T1
						 join QBlnData T2 on T1.Id = T2.Id
					where SgnLvlGroupId is not null
					group by T1.SgnLvlGroupId
				),

				QDebitCredit (SgnLvlGroupId, Mult, Sort) as
				(
					select 1, -1, 2
					union all
					select 2, -1, 1
					union all
					select 3,  1, 4
					union all
					select 4,  1, 3

				)

				select T2.Id, T2.No, T2.Description, isnull(T2.IntAmount, 0) IntAmount, T2.IntSgnLvlRate,
					convert(numeric(12, 2), isnull(T2.IntSgnLvlAmount, 0)) as IntSgnLvlAmount,
					isnull(Q.RmnAftCrrAdtTime, 0) as RmnAftCrrAdtTime, T2.FnlSgnLvlRate,
					convert(numeric(12, 2), abs(Q.RmnAftCrrAdtTime) * T2.FnlSgnLvlRate) as FnlSgnLvlAmount,
                    convert(numeric(12, 2), abs(T2.IntSgnLvlAmount)  * isnull(@SgnLvlIntPrmErrRate, 0)) IntPrmErrRate,
					convert(numeric(12, 2), abs(T2.IntSgnLvlAmount) * isnull(@SgnLvlIntPrmErrRate, 0) * isnull(@SgnLvlIntMinPrmErrRate, 0)) IntPrmMinErrRate,
                    convert(numeric(12, 2), convert(numeric(12, 2), abs(Q.RmnAftCrrAdtTime) * T2.FnlSgnLvlRate)  * isnull(@SgnLvlFnlPrmErrRate, 0)) FnlPrmErrRate,
					convert(numeric(12, 2), convert(numeric(12, 2), abs(Q.RmnAftCrrAdtTime) * T2.FnlSgnLvlRate) * isnull(@SgnLVLFnlPrmErrRate, 0) * isnull(@SgnLvlFnlMinPrmErrRate, 0)) FnlPrmMinErrRate
 				from Q
					 join SgnLvlGroups T2 on Q.SgnLvlGroupId = T2.Id
					 left join QDebitCredit T3 on T3.SgnLvlGroupId = Q.SgnLvlGroupId
				order by T3.Sort
            ";
	}

	static string SQLSecondTable(decimal? avgIntSgnLvlRate, decimal? avgFnlSgnLvlRate)
	{
		return DomainHelpers.Args(@"
				declare @AvgIntSgnLvlRate dtSum, @AvgFnlSgnLvlRate dtSum,
					@SgnLvlIntPrmErrRate dtPercent, @SgnLvlIntMinPrmErrRate dtPercent,
					@SgnLvlFnlPrmErrRate dtPercent, @SgnLvlFnlMinPrmErrRate dtPercent

				select @SgnLvlIntPrmErrRate = isnull(SgnLvlIntPrmErrRate, 0), @SgnLvlIntMinPrmErrRate = isnull(SgnLvlIntMinPrmErrRate, 0),
					@SgnLvlFnlPrmErrRate = isnull(SgnLvlFnlPrmErrRate, 0), @SgnLvlFnlMinPrmErrRate = isnull(SgnLvlFnlMinPrmErrRate, 0)
				from Settings

                select @AvgIntSgnLvlRate = isnull({0}, 0), @AvgFnlSgnLvlRate = isnull({1}, 0);
				
				------------------------------------------------------------------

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
				Turnovers (Id, RmnAftCrrAdtTime) as
				(
					select T1.Id, isnull(T1.IntBalance, 0) + isnull(T2.SumDebit, 0) + isnull(T2.SumCredit, 0) + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0)  -- Likutis audituojamų metų paskutinei dienai po kliento korekcijų audito metu 
					from Accounts T1 
						left join YearTurnover T2 on T2.AccountId = T1.Id
						left join ThisAccountCorrections T3 on T3.AccountId = T1.Id
						left join OtherAccountCorrections T4 on T4.CrcCrsAccountId = T1.Id
				),
				BlnProfitTree(Id, ParentId, FllCode, Name, BlnType, SgnLvlIntAmount, SgnLvlGroupId, Level, Sort, SortTmp) as
				(
					select Id, ParentId, convert(varchar(max), Code), Name, [Type], isnull(SgnLvlIntAmount, 0), SgnLvlGroupId, 0,
					case SortType
							when 0 then convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
							else convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1001 + No * 10))
						end, 
						convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10)) 
					from BlnProfit
					where /*SgnLvlGroupId is not null*/ Code in ('A', 'B', 'C', 'D', 'E', 'I', 'XI') and ParentId is null

					union all 

					select T1.Id, T1.ParentId, convert(varchar(max), case T1.CodeType when 0 then T2.FllCode + '.' + T1.Code when 1 then T1.Code end),
						T1.Name, T1.[Type], isnull(T1.SgnLvlIntAmount, 0), T2.SgnLvlGroupId, T2.Level + 1, 
						case T1.SortType
							when 0 then convert(varchar(100), T2.SortTmp + '$' + convert(varchar(100), 1000 + T1.No * 10))
							else convert(varchar(100), T2.SortTmp + '$' + convert(varchar(100), 1001 + T1.No * 10))
						end,
						convert(varchar(100), T2.SortTmp + '$' + convert(varchar(100), 1000 + T1.No * 10))
					from BlnProfit	T1
						join BlnProfitTree T2 on T1.ParentId = T2.Id
				),
				TopParent(Id, ParentId, TopParentCode) as
				(
					select Id, ParentId, Code TopParentCode
					from BlnProfit
					where ParentId is null
					
					union all
					
					select T1.Id, T1.ParentId, T2.TopParentCode
					from BlnProfit T1
						join TopParent T2 on T1.ParentId = T2.Id
				)
				,
				NegativeBlnType(Id, NgtBlnType) as
				(
					select Id, (select Type from BlnProfit where Code = 'C' ) 
					from TopParent
					where TopParentCode in ('A', 'B')
					
					union all 
					
					select Id, (select Type from BlnProfit where Code = 'A' )
					from TopParent
					where TopParentCode in ('C', 'D', 'E')
						
				),
				SumsByType(BlnType, BlnSum) as -- Pradinis
				(
					select X.BlnType, sum(BlnSum) 
                    from
                    (
						select T1.BlnType, abs(convert(numeric(12, 2), sum(isnull(T1.SgnLvlIntAmount, 0)))) BlnSum
						from BlnProfitTree T1
							left join NegativeBlnType T2 on T2.Id = T1.Id
						where T1.Level = 1 and (T2.NgtBlnType is null or (T2.NgtBlnType is not null and T2.NgtBlnType <> T1.BlnType and SgnLvlIntAmount > 0))
						group by T1.BlnType

						union all

                        select T2.NgtBlnType, abs(convert(numeric(12, 2), sum(isnull(T1.SgnLvlIntAmount, 0)))) BlnSum
						from BlnProfitTree T1
							left join NegativeBlnType T2 on T2.Id = T1.Id
						where T1.Level = 1 and (T2.NgtBlnType is not null and T2.NgtBlnType <> T1.BlnType and SgnLvlIntAmount < 0)
						group by T2.NgtBlnType
					) as X
					group by X.BlnType
				),
                RemainingSum(BlnProfitId, RmnAftCrrAdtTime, BlnType) as
				(
						select T.Id, 
						(
							select sum(isnull(RmnAftCrrAdtTime, 0))
							from Accounts T1
								join Turnovers T2 on T1.Id = T2.Id
								cross apply SubBlnProfit(T.Id) T3
							where T1.BlnProfitId = T3.Id
						) * case when T.BlnType = 0 then 1 else -1 end, T.BlnType
					from BlnProfitTree T
					where T.Level = 1
				),
				SumsByType2(BlnType, BlnSum) as -- Galutinis
				(
                    select X.BlnType, sum(X.BlnSum) 
                    from
                    (
					   select T1.BlnType, abs(convert(numeric(12, 2), sum(isnull(T1.RmnAftCrrAdtTime, 0)))) BlnSum
						from RemainingSum T1
							left join NegativeBlnType T2 on T2.Id = T1.BlnProfitId
						where (T2.NgtBlnType is null or (T2.NgtBlnType is not null and T2.NgtBlnType <> T1.BlnType and RmnAftCrrAdtTime > 0))
						group by T1.BlnType

						union all

                        select T2.NgtBlnType, abs(convert(numeric(12, 2), sum(isnull(T1.RmnAftCrrAdtTime, 0)))) BlnSum
						from RemainingSum T1
							left join NegativeBlnType T2 on T2.Id = T1.BlnProfitId
						where (T2.NgtBlnType is not null and T2.NgtBlnType <> T1.BlnType and RmnAftCrrAdtTime < 0)
						group by T2.NgtBlnType
                    ) as X
					group by X.BlnType
                ),
				
				IntEstimation(Id, SgnLvlIntAmount, IntSgnLvlRate, IntSgnLvl, IntPrmErrRate, IntPrmMinErrRate, FllCode) as
				(
					select T1.Id, T1.SgnLvlIntAmount, 
						case -- Reikšmingumo procentas
							when T2.BlnSum = 0 then 0
							else convert(numeric(12, 2), @AvgIntSgnLvlRate / T2.BlnSum *100) / 100
						end,
						case -- Reikšmingumas
							when T2.BlnSum = 0 then 0
							else convert(numeric(12, 2), abs(T1.SgnLvlIntAmount) * @AvgIntSgnLvlRate / T2.BlnSum)
						end,
						case -- toleruotina klaida
							when T2.BlnSum = 0 then 0
							else convert(numeric(12, 2), (abs(T1.SgnLvlIntAmount) * (@AvgIntSgnLvlRate / T2.BlnSum)) * isnull(@SgnLvlIntPrmErrRate, 0))
						end,
						case -- minimali toleruotina klaida
							when T2.BlnSum = 0 then 0
							else convert(numeric(12, 2), (abs(T1.SgnLvlIntAmount) * (@AvgIntSgnLvlRate / T2.BlnSum)) * isnull(@SgnLvlIntPrmErrRate, 0) * isnull(@SgnLvlIntMinPrmErrRate, 0))
						end, FllCode
					from BlnProfitTree T1
						left join SumsByType T2 on T1.BlnType = T2.BlnType
					where Level = 1
				),
				FnlEstimation(Id, FnlRmnAftCrrAdtTime, FnlSgnLvlRate, FnlSgnLvl, FnlPrmErrRate, FnlMinPrmErr, Sort) as
				(
					select Id, convert(numeric(12, 2), isnull(T2.RmnAftCrrAdtTime, 0)),

						case -- Reikšmingumo procentas
							when T3.BlnSum = 0 then 0
							else convert(numeric(12, 2), @AvgFnlSgnLvlRate / T3.BlnSum * 100 ) / 100
						end,
						case -- Reikšmingumas
							when T3.BlnSum = 0 then 0
							else convert(numeric(12, 2), (isnull(abs(T2.RmnAftCrrAdtTime) , 0)) * @AvgFnlSgnLvlRate / T3.BlnSum )
						end,
						case -- toleruotina klaida
							when T3.BlnSum = 0 then 0
							else convert(numeric(12, 2), (isnull(abs(T2.RmnAftCrrAdtTime) , 0) * (@AvgFnlSgnLvlRate / T3.BlnSum )) * isnull(@SgnLvlFnlPrmErrRate, 0))
						end,
						case -- minimali toleruotina klaida
							when T3.BlnSum = 0 then 0
							else convert(numeric(12, 2), (isnull(abs(T2.RmnAftCrrAdtTime) , 0) * (@AvgFnlSgnLvlRate / T3.BlnSum )) * isnull(@SgnLvlFnlPrmErrRate, 0) * isnull(@SgnLvlFnlMinPrmErrRate, 0))
						end, T1.Sort
					from BlnProfitTree T1
						left join RemainingSum T2 on T1.Id = T2.BlnProfitId
						left join SumsByType2 T3 on T1.BlnType = T3.BlnType
					where T1.Level = 1
				)
				select T2.Id, T2.FllCode + ' - ' + T1.Name Name, T2.SgnLvlIntAmount, T2.IntSgnLvlRate, T2.IntSgnLvl, T2.IntPrmErrRate, T2.IntPrmMinErrRate, T3.FnlRmnAftCrrAdtTime, T3.FnlSgnLvlRate,
					T3.FnlSgnLvl, T3.FnlPrmErrRate, T3.FnlMinPrmErr
				from BlnProfit T1
					join IntEstimation T2 on T1.Id = T2.Id
					join FnlEstimation T3 on T1.Id = T3.Id
				order by T3.Sort
            ", new object[] { avgIntSgnLvlRate.ToSql(), avgFnlSgnLvlRate.ToSql() });
	}	
}
