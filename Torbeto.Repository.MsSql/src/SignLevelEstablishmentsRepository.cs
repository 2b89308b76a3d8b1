/*
 * Gathers significance-level figures for an audit by running two raw SQL queries through
 * DbServer.Main and averaging columns of the first result. GetFirstTable returns one row per
 * significance group with initial and final amounts, rates and error limits. GetIntAverage and
 * GetFnlAverage reduce such a table to one rounded average. GetSecondTable embeds two averages as
 * literals in its query and spreads them over the top-level balance and profit lines in proportion
 * to each line's amount. The class holds no state, so the only ordering comes from feeding the
 * averages into GetSecondTable.
 */
using System.Data;
using System.Linq;
using Torbeto.Domain;
using LantaVio;

namespace Torbeto.Repository.MsSql
{
    public class SignLevelEstablishmentsRepository
    {
        /// <summary>
        /// Runs the fixed query from SQLFirstTable; the result carries IntSgnLvlRate and
        /// FnlSgnLvlRate columns, which the average helpers below read by name.
        /// </summary>
        public DataTable GetFirstTable()
        {
            return DbServer.Main.GetDataTable(SQLFirstTable());
        }

        /// <summary>
        /// The two averages are turned into SQL text with ToSql and formatted into the query text
        /// rather than sent as parameters; a SQL null in either slot becomes 0 through isnull
        /// inside the query.
        /// </summary>
        public DataTable GetSecondTable(decimal? intAvarage, decimal? fnlAvarage)
        {
            return  DbServer.Main.GetDataTable(SQLSecondTable(intAvarage, fnlAvarage));
        }

        /// <summary>
        /// The caller names the amount column, while IntSgnLvlRate decides which rows count, so
        /// only groups with an initial rate enter the divisor.
        /// </summary>
        public decimal? GetIntAverage(DataTable table, string columnName)
        {
            return GetAverrage(table, "IntSgnLvlRate", columnName);
        }

        /// <summary>
        /// Same as GetIntAverage, but rows are counted by FnlSgnLvlRate.
        /// </summary>
        public decimal? GetFnlAverage(DataTable table, string columnName)
        {
            return GetAverrage(table, "FnlSgnLvlRate", columnName);
        }

        /// <summary>
        /// The divisor counts rows whose rate is set, while the sum takes every non-null amount of those rows, so
        /// a rated row with no amount still lowers the average. A null table returns null. A table
        /// with no rated rows returns 0, not null.
        /// </summary>
        private decimal? GetAverrage(DataTable table, string rateColumn ,string amountColumn)
        {
            if (table != null)
            {
                decimal average = 0m;

                // The row sequence is enumerated twice below, once to count and once to sum.
                var dataRows = table.AsEnumerable();

                // Rows whose rate cell gives null from ToDecimal are not counted.
                var dataRowsCount = dataRows.Count(s => s[rateColumn].ToDecimal() != null);
                // This check keeps a table with no rated rows from reaching the division.
                if (dataRowsCount > 0)
                {
                    // A row adds to the sum only when it has both a rate and an amount; three
                    // rated rows with amounts 100, 200 and none give a sum of 300.
                    var sum = dataRows.Where(s => s[rateColumn].ToDecimal() != null && s[amountColumn].ToDecimal() != null)
                        .Sum(s => s[amountColumn].ToDecimal().Value);

                    // Continuing that example, 300 / 3 gives 100.00. AwayFromZero moves a midpoint
                    // away from zero, so 4.69 over 2 rows, which is 2.345, becomes 2.35 instead of
                    // the 2.34 that the default banker's rounding of decimal.Round would give.
                    average = decimal.Round(sum / dataRowsCount, 2, System.MidpointRounding.AwayFromZero);
                }

                return average;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the query for the first table. It reads four error-rate settings from Settings,
        /// with nulls as 0. QAmounts collects each account's opening balance, client debit and
        /// credit corrections, and monthly debits and credits as amounts before audit. It adds
        /// audit corrections as positive for AccountId and negated for CrcCrsAccountId. QAccData
        /// sums these per balance line. QBlnProfitModifiedTmp places top-level lines listed in
        /// vwBlnProfitCalcTree under a parent of the same Type. QBlnProfitModified flags as [Group]
        /// any line that has children.
        /// </summary>
        private static string SQLFirstTable()
        {
            // QBlnDataTemp starts from lines without children and recursively copies their amounts
            // to every ancestor, so QBlnData holds each line's subtree total. Q sums amounts
            // before plus corrections per significance group, negating lines whose Debit is 0.
            // Only groups present in Q with a non-null MinRate are returned. A remainder of -1000
            // with FnlSgnLvlRate 0.02 gives FnlSgnLvlAmount 20.00; an error rate of 0.5 then makes
            // FnlPrmErrRate 10.00, and a minimum rate of 0.1 makes FnlPrmMinErrRate 1.00. Rows
            // sort by QDebitCredit as group 2, 1, 4, then 3.
            return @"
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
                where T2.MinRate is not null
				order by T3.Sort
            ";
        }

        private static string SQLSecondTable(decimal? avgIntSgnLvlRate, decimal? avgFnlSgnLvlRate)
        {
            // NegativeBlnType gives lines under A or B the Type of C, and lines under C, D or E
            // the Type of A. SumsByType and SumsByType2 total level-1 lines per Type, taking each
            // branch's total as an absolute value and moving a line's negative amount to that
            // other Type when it differs. RemainingSum adds the Turnovers of accounts on the lines
            // SubBlnProfit returns for each level-1 line, negated unless BlnType is 0. An average
            // of 5000 with BlnSum 200000 and amount 80000 gives rate 0.025 and significance
            // 2000.00. A BlnSum of 0 gives 0, and a missing type row gives null.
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
            ", avgIntSgnLvlRate.ToSql(),  avgFnlSgnLvlRate.ToSql());
        }
    }
}
