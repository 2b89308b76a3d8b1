/*
 * Fills a report grid's cells from two SQL Server queries. One query gives totals per BlnProfit
 * Type for footer rows. The other gives one row for each node of a single type. A caller takes a
 * delegate from CalcCellValue by the cell's CallFunction name and invokes it for each cell. A call
 * with IsFirstCall set loads a DataTable that later calls on the same instance reuse, so it must
 * come first. Each delegate returns the new text when a cell changes and null when it does not,
 * except that an unmatched footer row yields an empty string.
 */
using LantaVio;
using Torbeto.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Torbeto.Infrastructure;
using Torbeto.Repository.MsSql;
using System.Resources;

/// <summary>
/// Keeps the loaded tables and the loaded type between calls, so cell values reflect the data read
/// at the most recent first call.
/// </summary>
public class BlnPrfAnalysisCells : IFieldRefresh
{
    /// <summary>
    /// Footer totals from SQLMain, one row per Type, reloaded only by a footer call with
    /// IsFirstCall set.
    /// </summary>
    private DataTable tblMain;
    /// <summary>
    /// Node rows from SQLMainItems for the type held in blnProfitType, matched to cells by their Id
    /// column.
    /// </summary>
    private DataTable tblItems;
    /// <summary>
    /// Maps CallFunction names to refresh methods; a new refresh method is reachable through
    /// CalcCellValue only once it is registered here.
    /// </summary>
    private Dictionary<string, CalcCellValue> listValueFunctions;
    /// <summary>
    /// Stays -1 until an item call with IsFirstCall stores the type from the filter.
    /// </summary>
    private int blnProfitType = -1;

    public BlnPrfAnalysisCells()
    {
        // Keys must equal CallFunction exactly, since the dictionary uses the default ordinal,
        // case-sensitive string comparison.
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
           {"RefreshAllItems", this.RefreshAllItems},
           {"RefreshAllFooter", this.RefreshAllFooter},
        };
    }

    /// <summary>
    /// Finds the footer row whose Type equals the cell's RowId and formats that row's ColumnId
    /// column with FormatExpression.
    /// </summary>
    public string RefreshAllFooter(CellAttributes attributes)
    {
        // Only a first call queries the database; later calls read the cached table, so a first
        // call must have run earlier on this instance.
        if ((attributes.IsFirstCall))
        {
            tblMain = DbServer.Main.GetDataTable(SQLMain());
        }

       
        // Each cell scans the whole table, comparing as text, so RowId 1 matches the row whose
        // Type is 1.
        foreach (DataRow dr in tblMain.Rows)
        {
            if (dr["Type"].ToString() == attributes.RowId.ToString())
            {             
                // ColumnId names a result column such as SumCurrent or DiffBfr1Percent and indexes
                // the row by that name.
                string txt = string.Format(attributes.FormatExpression, dr[attributes.ColumnId]);
                // Comparing with the text already shown lets the caller skip cells whose value did
                // not change, signalled by null.
                if (attributes.Text != txt)
                {
                    // Storing the new text makes the next refresh of this cell compare against it.
                    attributes.Text = txt;
                    return txt;
                }
                return null;
            }
        }

        
        // An empty string, not null, comes back when no footer row has this Type, for example a
        // type dropped by the query's inner joins.
        return "";
    }

    /// <summary>
    /// Returns the formatted ColumnId value of the node whose Id equals the cell's RowId, for the
    /// type given as the first filter value.
    /// </summary>
    public string RefreshAllItems(CellAttributes attributes)
    {
    
        if (attributes.IsFirstCall)
        {
            // FilterValues must be an object array whose first element is a boxed int; a boxed
            // value of any other type throws InvalidCastException on unboxing.
            blnProfitType = (int)((object[])attributes.FilterValues)[0];
            // The type is placed into the query text, so the table holds only nodes of that one
            // type.
            tblItems = DbServer.Main.GetDataTable(SQLMainItems(blnProfitType));
            
        }

        // A cell whose filter names another type is left untouched: with type 0 loaded, a filter
        // of 1 returns null, because tblItems has none of its rows.
        if (blnProfitType != (int)((object[])attributes.FilterValues)[0])
        {
            return null;
        }


        foreach (DataRow dr in tblItems.Rows)
        {
            // Matching is by node Id, not by Type as in the footer.
            if (dr["Id"].ToString() == attributes.RowId.ToString())
            {            
                string txt = string.Format(attributes.FormatExpression, dr[attributes.ColumnId]);
                if (attributes.Text != txt)
                {
                    attributes.Text = txt;
                    return txt;
                }
                return null;
            }
            
          
        }

        // Unlike the footer, a missing row yields null, so the cell keeps its current text.
        return null;
    }

    /// <summary>
    /// Builds the footer query: one row per BlnProfit Type with that type's Description from
    /// vwAllReportsParts, the current amount, the three earlier sums, the prognosis, and their
    /// differences and ratios, ordered by Type. Only leaf nodes feed these totals, so stored sums
    /// on nodes with children are not counted.
    /// </summary>
    public static string SQLMain()
    {
        // Amounts splits each account's IntBalance by sign: 50 becomes debit 50 and credit 0, and
        // -50 becomes debit 0 and credit 50. It adds the ClnCorrection and monthly Debit/Credit
        // columns, with the credit-side values negated. Each AccAnlData amount is added as a debit
        // correction on AccountId and as a credit correction on CrcCrsAccountId. AccData totals
        // these per BlnProfitId. Group is 1 when a node has children, so BlnDataTemp keeps leaves
        // only. Casting to numeric(12,2) raises an overflow error for values of more than ten
        // integer digits.
        string sql = @"
        	with Amounts (AccountId, AmountBeforeD, AmountBeforeC, AmountCorectionsD, AmountCorectionsC) as 
	            (
		            -- sumos pries korekcijas
		            select Id, 
					CASE  WHEN (IntBalance > 0) 
						THEN IntBalance 
						ELSE  0 END,
					CASE  WHEN (IntBalance < 0) 
						THEN -IntBalance 
						ELSE  0 END,
					0, 0
		            from Accounts

		            union all

		            select Id, ClnCorrectionD,-ClnCorrectionC,0, 0
		            from Accounts

			        union all

		            select AccountId, Debit,-Credit, 0,0
		            from accMonthTrnDC

					union all

		            --korekcijos
		            select AccountId, 0,0, CrcAmount, 0
		            from AccAnlData

				    union all		

		            select CrcCrsAccountId, 0,0, 0, CrcAmount
		            from AccAnlData
                ),			
	             AccData (Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD, AmountCorectionsC) as 
	            (
		            select T2.BlnProfitId, sum(isnull(T1.AmountBeforeD,0)), sum(isnull(T1.AmountBeforeC,0)), sum(isnull(T1.AmountCorectionsD,0)), sum(isnull(T1.AmountCorectionsC,0))	
		            from Amounts T1
			            join Accounts T2 on T2.Id = T1.AccountId
		            where T2.BlnProfitId is not null 
		            group by T2.BlnProfitId
 	            ),	
	            --BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, [Group],debit) as
	            --(
		           -- select Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, (select cast(sign(count(Id)) as bit) from BlnProfit where T.Id = ParentId),Debit
		           -- from  BlnProfit T
	            --),
               
			     BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, [Group], AdtYrPrognosisSum) as
	            (
		            select Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, 
					(select cast(sign(count(Id)) as bit) from BlnProfit where T.Id = ParentId),
					 AdtYrPrognosisSum
		            from  BlnProfit T
	            ),

	             BlnDataTemp(Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD,AmountCorectionsC, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, AdtYrPrognosisSum) as -- BlnProfit sumu dedamosios
	            (
		            select T2.Id, 
					cast(T1.AmountBeforeD as numeric(12,2)) ,
					cast(T1.AmountBeforeC as numeric(12,2)) , 
					cast(T1.AmountCorectionsD as numeric(12,2)), 
					cast(T1.AmountCorectionsC as numeric(12,2)), 
					cast(T2.ClnBlnBfrAdtSum as numeric(12,2)),  
					cast(T2.SumBfr1 as numeric(12,2)), 
					 cast(T2.SumBfr2 as numeric(12,2)),  
					 cast(T2.SumBfr3 as numeric(12,2)), 
					  cast(T2.SumPrognosis as numeric(12,2)), 
					  cast(T2.AdtYrPrognosisSum as numeric(12,2))
		            from BlnProfitModified T2
			            left join AccData T1 on T1.Id = T2.Id 
      	            where T2.[Group] = 0

              --      union all
            	 --   select T1.ParentId Id,   cast(T2.AmountBeforeD as numeric(12,2)) ,cast(T2.AmountBeforeC as numeric(12,2)) , cast(T2.AmountCorectionsD as numeric(12,2)), cast(T2.AmountCorectionsC as numeric(12,2)), cast( T2.ClnBlnBfrAdtSum  /** T3.Mult*/ as numeric (12, 2)),cast( T2.SumBfr1/**T3.Mult*/ as numeric(12,2)), cast(T2.SumBfr2/**T3.Mult*/ as numeric(12,2)), cast(T2.SumBfr3/**T3.Mult*/ as numeric(12,2)), cast(T2.SumPrognosis/**T3.Mult*/ as numeric(12,2)), cast(T2.AdtYrPrognosisSum/**T3.Mult*/ as numeric(12,2))
		            --from BlnProfitModified T1 
			           -- join BlnDataTemp T2 on T2.Id = T1.Id
                 )
				,
                 BlnData (Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD,AmountCorectionsC, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis) as -- BlnProfit agreguotos sumos
	            (
		            select T1.Id, 	sum(isnull(AmountBeforeD,0)) ,
					sum(isnull(AmountBeforeC,0)) ,
					 sum(isnull(AmountCorectionsD, 0)),
					 sum(isnull(AmountCorectionsC, 0)), isnull(sum(T1.ClnBlnBfrAdtSum), 0),
						sum(T1.SumBfr1), sum(T1.SumBfr2), sum(T1.SumBfr3), sum(T1.SumPrognosis)
		            from BlnDataTemp T1
                 	group by T1.id
		        ),
				
                BlnDataView (Type, SumCurrent, ClnBlnBfrAdtSum, Sum1, Sum2, Sum3, SumPrognosis, Mult) as -- BlnProfit agreguotos sumos
	            (
		            select T2.Type,sum(CASE  WHEN (T1.AmountBeforeD+T1.AmountCorectionsD < T1.AmountBeforeC+T1.AmountCorectionsC) 
						THEN -(T1.AmountBeforeD+T1.AmountCorectionsD - T1.AmountBeforeC-T1.AmountCorectionsC) 
						ELSE  -(T1.AmountBeforeD+T1.AmountCorectionsD - T1.AmountBeforeC-T1.AmountCorectionsC) END
						* CASE  WHEN (T2.Type = 0) 
						THEN -1
						ELSE  1 END), sum(T1.ClnBlnBfrAdtSum* CASE  WHEN (T1.ClnBlnBfrAdtSum) < 0 and T2.Debit = 0 THEN -1 ELSE 1 END), sum(T1.SumBfr1), sum(T1.SumBfr2), sum(T1.SumBfr3), sum(T1.SumPrognosis), 1 Mult
		            from BlnProfit T2
			            inner join  BlnData T1 on T1.Id = T2.Id
		            group by T2.Type
		   
			    )
			  
				select T1.[Type], T2.Description,
					SumPrognosis * T1.Mult SumPrognosis, 
					case SumPrognosis when 0 then 0 else 1 end SumPrgPercent,
					Sum1 * T1.Mult SumBfr1, case Sum1 when 0 then 0 else 1 end SumBfr1Percent,
					Sum2 * T1.Mult SumBfr2, case Sum2 when 0 then 0 else 1 end SumBfr2Percent,
					Sum3 * T1.Mult SumBfr3, case Sum3 when 0 then 0 else 1 end SumBfr3Percent,
					SumCurrent * T1.Mult SumCurrent, case SumCurrent when 0 then 0 else 1 end SumCrrPercent,
					(SumCurrent-Sum1) * T1.Mult DiffBfr1,
					case Sum1 when 0 then 0 else case Sum1 when 0 then 0 else (SumCurrent-Sum1) / Sum1 end end DiffBfr1Percent,
					(Sum1-Sum2) * T1.Mult DiffBfr2,
					case Sum2 when 0 then 0 else case Sum2 when 0 then 0 else (Sum1-Sum2) / Sum2 end end DiffBfr2Percent,
					(Sum2-Sum3) * T1.Mult DiffBfr3,
					case Sum3 when 0 then 0 else case Sum3 when 0 then 0 else (Sum2-Sum3) / Sum3 end end DiffBfr3Percent,
					(SumPrognosis-SumCurrent)* T1.Mult  DiffCurrent,
					case SumCurrent when 0 then 0 else case SumCurrent when 0 then 0 else (SumPrognosis-SumCurrent) / SumCurrent end end DiffCrrPercent
				from BlnDataView T1
					join vwAllReportsParts T2 on T1.[Type] = T2.[Type]
				order by T1.Type
        ";

        // BlnDataView sets SumCurrent to debits minus credits for Type 0 and to credits minus
        // debits otherwise. For example, debits 120 and credits 30 give 90 for Type 0 and -90 for
        // other types. A negative ClnBlnBfrAdtSum is flipped to positive where Debit is 0. Each
        // percent column is 1 for a non-zero total and 0 otherwise. Each Diff ratio divides by the
        // older sum and is 0 when that sum is 0: Sum1 200 and SumCurrent 250 give DiffBfr1 50 and
        // DiffBfr1Percent 0.25.
        return sql;
    }

    /// <summary>
    /// Builds the per-node query for one type: each node's full code, sort key, current, earlier
    /// and prognosis sums, differences, share of the type's base total, Debit and PrgComment,
    /// ordered by Sort.
    /// </summary>
    public static string SQLMainItems(int type)
    {
        // The type is filled into the {0} placeholder of @type by DomainHelpers.Args. BlnDataTemp
        // is recursive here: each leaf row is re-emitted under its ParentId, then under the
        // grandparent, and so on up to the root. BlnData therefore gives every node the sum of its
        // leaves. For example, leaf A with 10 under B under root R yields 10 for A, B and R. The
        // rows emitted above a root have a null Id and are dropped by the inner join to BlnProfit.
        string sql = DomainHelpers.Args(@"
					declare @type int
				set @type = {0};

			with Amounts (AccountId, AmountBeforeD, AmountBeforeC, AmountCorectionsD, AmountCorectionsC) as 
	            (
		            -- sumos pries korekcijas
		            select Id, 
					CASE  WHEN (IntBalance > 0) 
						THEN IntBalance 
						ELSE  0 END,
					CASE  WHEN (IntBalance < 0) 
						THEN -IntBalance 
						ELSE  0 END,
					0, 0
		            from Accounts

		            union all

		            select Id, ClnCorrectionD,-ClnCorrectionC,0, 0
		            from Accounts

			        union all

		            select AccountId, Debit,-Credit, 0,0
		            from accMonthTrnDC

					union all

		            --korekcijos
		            select AccountId, 0,0, CrcAmount, 0
		            from AccAnlData

				    union all		

		            select CrcCrsAccountId, 0,0, 0, CrcAmount
		            from AccAnlData
                ),				
	             AccData (Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD, AmountCorectionsC) as 
	            (
		            select T2.BlnProfitId, sum(isnull(T1.AmountBeforeD,0)), sum(isnull(T1.AmountBeforeC,0)), sum(isnull(T1.AmountCorectionsD,0)), sum(isnull(T1.AmountCorectionsC,0))	
		            from Amounts T1
			            join Accounts T2 on T2.Id = T1.AccountId
		            where T2.BlnProfitId is not null 
		            group by T2.BlnProfitId
 	            ),	
	            BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, [Group], AdtYrPrognosisSum) as
	            (
		            select Id, ParentId, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, 
					(select cast(sign(count(Id)) as bit) from BlnProfit where T.Id = ParentId),
					 AdtYrPrognosisSum
		            from  BlnProfit T
	            ),
	            BlnDataTemp(Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD,AmountCorectionsC, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, AdtYrPrognosisSum) as -- BlnProfit sumu dedamosios
	            (
		            select T2.Id, 
					cast(T1.AmountBeforeD as numeric(12,2)) ,
					cast(T1.AmountBeforeC as numeric(12,2)) , 
					cast(T1.AmountCorectionsD as numeric(12,2)), 
					cast(T1.AmountCorectionsC as numeric(12,2)), 
					cast(T2.ClnBlnBfrAdtSum as numeric(12,2)),  
					cast(T2.SumBfr1 as numeric(12,2)), 
					 cast(T2.SumBfr2 as numeric(12,2)),  
					 cast(T2.SumBfr3 as numeric(12,2)), 
					  cast(T2.SumPrognosis as numeric(12,2)), 
					  cast(T2.AdtYrPrognosisSum as numeric(12,2))
		            from BlnProfitModified T2
			            left join AccData T1 on T1.Id = T2.Id 
      	            where T2.[Group] = 0

                    union all
            	    select T1.ParentId Id,   cast(T2.AmountBeforeD as numeric(12,2)) ,cast(T2.AmountBeforeC as numeric(12,2)) , cast(T2.AmountCorectionsD as numeric(12,2)), cast(T2.AmountCorectionsC as numeric(12,2)), cast( T2.ClnBlnBfrAdtSum  /** T3.Mult*/ as numeric (12, 2)),cast( T2.SumBfr1/**T3.Mult*/ as numeric(12,2)), cast(T2.SumBfr2/**T3.Mult*/ as numeric(12,2)), cast(T2.SumBfr3/**T3.Mult*/ as numeric(12,2)), cast(T2.SumPrognosis/**T3.Mult*/ as numeric(12,2)), cast(T2.AdtYrPrognosisSum/**T3.Mult*/ as numeric(12,2))
		            from BlnProfitModified T1 
			            join BlnDataTemp T2 on T2.Id = T1.Id
                 )
				,
               
                BlnData (Id, AmountBeforeD, AmountBeforeC, AmountCorectionsD,AmountCorectionsC, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis) as -- BlnProfit agreguotos sumos
	            (
		            select T1.Id, 	sum(isnull(AmountBeforeD,0)) ,
					sum(isnull(AmountBeforeC,0)) ,
					 sum(isnull(AmountCorectionsD, 0)),
					 sum(isnull(AmountCorectionsC, 0)), isnull(sum(T1.ClnBlnBfrAdtSum), 0),
						sum(T1.SumBfr1), sum(T1.SumBfr2), sum(T1.SumBfr3), sum(T1.SumPrognosis)
		            from BlnDataTemp T1
                 	group by T1.id
		        ),
				BlnProfitOrder(Id, ParentId, [Level], Code, Sort, SortTmp) as -- suformuojamas rusiavimo pozymis ir kodas
	            (
		            select T1.Id, T1.ParentId, 0, convert(varchar(100), T1.Code), 
			            case T1.SortType
				            when 0 then convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
				            else convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1001 + No * 10))
			            end, 
			            convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
		            from BlnProfit T1
		            where ParentId is null
            		
		            union all
            			
		            select T1.Id, T1.ParentId, T5.[Level] + 1, 
			            case T1.CodeType
				            when 0 then convert(varchar(100), T5.Code + '.' + T1.Code)
				            else convert(varchar (100), T1.Code)
			            end,
			            case T1.SortType
				            when 0 then convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
				            else convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1001 + No * 10))
			            end,
			            convert(varchar(100), T5.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
		            from BlnProfit T1 
			            inner join BlnProfitOrder T5 on T1.ParentId = T5.Id
                ),
	               BlnDataView (Id, AmountAfter, ClnBlnBfrAdtSum, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, IsTotalDebit) as -- BlnProfit agreguotos sumos
	            (
		            select T1.Id,CASE  WHEN (T2.AmountBeforeD+T2.AmountCorectionsD < T2.AmountBeforeC+T2.AmountCorectionsC) 
						THEN -(T2.AmountBeforeD+T2.AmountCorectionsD - T2.AmountBeforeC-T2.AmountCorectionsC) 
						ELSE  -(T2.AmountBeforeD+T2.AmountCorectionsD - T2.AmountBeforeC-T2.AmountCorectionsC) END
						* CASE  WHEN (T1.Type = 0) 
						THEN -1
						ELSE  1 END ,
						T2.ClnBlnBfrAdtSum, T2.SumBfr1, T2.SumBfr2, T2.SumBfr3, T2.SumPrognosis,
						CASE  WHEN (T2.AmountBeforeD+T2.AmountCorectionsD < T2.AmountBeforeC+T2.AmountCorectionsC) 
						THEN 1 
						ELSE  -1 END
						
		            from BlnProfit T1
			            inner join  BlnData T2 on T1.Id = T2.Id 
			    ),
	     
				BlnPrfAnlPartsSums(Type, SumBfr3, SumBfr2, SumBfr1, AmountAfter, SumPrognosis, Mult) as
				(
					
						select T1.Type, sum(T2.SumBfr3), sum(T2.SumBfr2), sum(T2.SumBfr1), sum(T2.AmountAfter), sum(T2.SumPrognosis), 1 Mult
						from BlnProfit T1
							join BlnDataView T2 on T1.Id = T2.Id
						where (T1.ParentId is null and T1.Type in(0, 1)) or (T1.Type = 2 and T1.Name = 'Pardavimo pajamos')  --antras tipas ima pardavimo pajamas
						group by T1.Type
				)
               
				select T1.Id, T1.Type, T1.Name, (T1.Accumulative | T8.[Group]) as Accumulative, T4.Code FllCode,
							T3.SumBfr3  SumBfr3,
							T3.SumBfr2  SumBfr2,
							T3.SumBfr1  SumBfr1,
							T3.AmountAfter  SumCurrent,
							T3.SumPrognosis  SumPrognosis,
							(T3.SumBfr2 - T3.SumBfr3)  DiffBfr3,
							(T3.SumBfr1 - T3.SumBfr2)  DiffBfr2,
							(T3.AmountAfter - T3.SumBfr1)  DiffBfr1,
							(T3.SumPrognosis - T3.AmountAfter)  DiffCurrent,
							case when T5.SumBfr3 = 0 then 0 else T3.SumBfr3  / T5.SumBfr3  end SumBfr3Percent,

							case when T3.SumBfr3 = 0 then 0 else (T3.SumBfr2 - T3.SumBfr3) / T3.SumBfr3 end DiffBfr3Percent,
							case when T5.SumBfr2 = 0 then 0 else T3.SumBfr2  / T5.SumBfr2   end SumBfr2Percent,
							case when T3.SumBfr2 = 0 then 0 else (T3.SumBfr1 - T3.SumBfr2) / T3.SumBfr2  end DiffBfr2Percent,
							case when T5.SumBfr1 = 0 then 0 else T3.SumBfr1   / T5.SumBfr1   end SumBfr1Percent,

							case when T3.SumBfr1 = 0 then 0 else (T3.AmountAfter - T3.SumBfr1) / T3.SumBfr1 end DiffBfr1Percent,

							case (T3.AmountAfter) when 0 then 0 else (T3.SumPrognosis - T3.AmountAfter) / T3.AmountAfter end DiffCrrPercent,
							
							case T5.AmountAfter  when 0 then 0 else T3.AmountAfter / T5.AmountAfter  end SumCrrPercent,

							case when T5.SumPrognosis = 0 then 0 else T3.SumPrognosis  / T5.SumPrognosis  end SumPrgPercent,
							T4.Sort, T1.Debit, T1.PrgComment
					from BlnProfit T1
							join BlnDataView T3 on T3.Id = T1.Id
							join BlnProfitOrder T4 on T4.Id = T1.Id
							join BlnPrfAnlPartsSums T5 on T1.Type = T5.Type
							--join DebitCredit T7 on T7.Debit = T1.Debit 
							join BlnProfitModified T8 on T8.Id = T1.Id
					where T1.Type = @type
					order by Sort
				", type);

        // BlnProfitOrder gives a root of Type 0 with No 2 the key "0$1020"; its child with No 1
        // gets "0$1020$1010", or "0$1020$1011" when SortType is not 0. Children build on SortTmp,
        // so a parent's SortType shift is not inherited. Text order matches numeric order only
        // while every segment has four digits, which holds for No from 0 to 899. With CodeType 0,
        // a node's code is its parent's code, a dot, and its own code. BlnPrfAnlPartsSums forms
        // each type's base total from root nodes for types 0 and 1, and from name-matched rows for
        // type 2. Each Sum…Percent is the node's value divided by that base, so 300 of 1200 gives
        // 0.25. Accumulative is forced on for every node with children.
        return sql;
    }

    /// <summary>
    /// Returns the delegate registered for attributes.CallFunction. An unregistered name throws
    /// KeyNotFoundException. The delegate is bound to this instance, so it shares the cached
    /// tables.
    /// </summary>
    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }

}
