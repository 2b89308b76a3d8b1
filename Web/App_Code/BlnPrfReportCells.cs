/*
 * Supplies values for cells of a balance and profit report grid. A caller gets a delegate from
 * CalcCellValue by the cell's CallFunction name and then calls it once per cell. RefreshAllFooter
 * fills footer rows, one per report part type, from SqlMain. RefreshAllItems fills tree rows from
 * SqlItem for one type and the expanded nodes. Each refresh method queries only on a call with
 * IsFirstCall set and caches the DataTable in a field for the rest of the pass. It returns new
 * text only when that text differs from the cell's Text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Torbeto.Domain;
using LantaVio;
using Expander;

public class BlnPrfReportCells: IFieldRefresh
{
    /// <summary>
    /// Maps the CallFunction names a cell may carry to this instance's methods; filled once in the
    /// constructor.
    /// </summary>
    Dictionary<string, CalcCellValue> listValueFunctions;
    /// <summary>
    /// Footer rows cached by RefreshAllFooter; null until a call with IsFirstCall set, so each pass
    /// must start with such a call.
    /// </summary>
    DataTable tblMain;
    DataTable tblItems;
    /// <summary>
    /// Type that the cached tblItems was loaded for; -1 before the first RefreshAllItems call.
    /// </summary>
    int blnProfitType = -1;
    public BlnPrfReportCells()
    {
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
            {"RefreshAllItems", RefreshAllItems},
            {"RefreshAllFooter", RefreshAllFooter}
        };
    }

    #region Lentele
    public string RefreshAllFooter(CellAttributes attributes)
    {
        if (attributes.IsFirstCall)
        {
            tblMain = DbServer.Main.GetDataTable(SqlMain());
        }
        string newVal;
        foreach (DataRow row in tblMain.Rows)
        {
            // The footer row is chosen by comparing its Type column with RowId as text; for
            // example, RowId 1 matches Type 1.
            if (row["Type"].ToString() == attributes.RowId.ToString())
            {
                // ColumnId names a result column of SqlMain such as Dfr; for example, "{0:N2}"
                // with 1234.5 gives "1,234.50" under an en-US culture.
                newVal = String.Format(attributes.FormatExpression, row[attributes.ColumnId]);

                if (attributes.Text != newVal)
                {
                    attributes.Text = newVal;
                    return newVal;
                }
                // Null signals that the text did not change. A type with no row falls through to
                // the empty string below.
                return null;
            }
        }
        return "";
    }

    /// <summary>
    /// Returns one row per type in vwAllReportsParts. Amounts puts each account's IntBalance, both
    /// client corrections and every monthly debit and credit into AmountBefore. It enters each
    /// AccAnlData correction twice, added to AccountId and subtracted from CrcCrsAccountId.
    /// BlnProfitData attaches these to the type of the account's BlnProfit line. It also adds
    /// ClnBlnBfrAdtSum from lines that are either absent from vwBlnProfitCalcTree or have a parent.
    /// BlnProfitDataSum then totals per type.
    /// </summary>
    public static string SqlMain()
    {
        // Types negates types 1 and 2, and a type missing from Types yields no row. Example for
        // type 1 with before 100, corrections -20 and ClnBlnBfrAdtSum 70: -100, -80, 20, -70 and
        // Dfr -10.
        return @"
             with Amounts (AccountId, AmountBefore, AmountCorections) as --sumos pries audito korekcijas ir korekcijos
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
	            BlnProfitData ([type], AmountBefore, AmountCorections, ClnBlnBfrAdtSum) as 
	            (
		            select T3.type, T1.AmountBefore,T1.AmountCorections,0.00	
		            from Amounts T1
			            join Accounts T2 on T2.Id = T1.AccountId
						join BlnProfit T3 on T3.Id = T2.BlnProfitId
			        where T2.BlnProfitId is not null 
		           
					union all 

					select [type], 0,0, ClnBlnBfrAdtSum
		            from BlnProfit
		            where Code not in (select Code from vwBlnProfitCalcTree)
			            or ParentId is not null
				
 	            ),
				BlnProfitDataSum ([type],SumAmountBefore, SumAmountCorections, SumClnBlnBfrAdtSum) as 
	            (
		            select [type], sum(AmountBefore), sum(AmountCorections), sum(ClnBlnBfrAdtSum) from
					BlnProfitData 
					group by [type]
				
 	            )
				,	            
	            Types([Type], Mult) as
	            (
		            select 0, 1
		            union all
		            select 1, -1
		            union all
		            select 2, -1
	            )	
				select 
				T1.Type,
				T1.Description,
				SumAmountBefore * T2.Mult RmnAftClnCrrAdtTime,
				(SumAmountBefore+SumAmountCorections) * T2.Mult RmnAftCrrAdtTime,
				(SumAmountCorections) * T2.Mult CrrDfr,
				Y.SumClnBlnBfrAdtSum * T2.Mult ClnBlnBfrAdtSum,
				(SumAmountBefore + SumAmountCorections - Y.SumClnBlnBfrAdtSum) * T2.Mult Dfr
			from vwAllReportsParts T1
				join BlnProfitDataSum Y on T1.Type = Y.Type
				join Types T2 on T2.Type = T1.Type
	          ";

    }


    #endregion


    #region Medis

    /// <summary>
    /// FilterValues must be an object array holding the expanded-node Tree at index 0 and a boxed
    /// int type at index 1; the unboxing cast fails for any other numeric type.
    /// </summary>
    public string RefreshAllItems(CellAttributes attributes)
    {
        if (attributes.IsFirstCall)
        {
            Tree expandedNodes=( attributes.FilterValues as Object[])[0]as Tree ;
            blnProfitType = (int ) (attributes.FilterValues as Object[])[1] ;
            tblItems = DbServer.Main.GetDataTable(SqlItem(expandedNodes, blnProfitType));
        }
        // A later call for another type gets null, leaving the cell unchanged instead of
        // reloading.
        if (blnProfitType != (int)(attributes.FilterValues as Object[])[1])
            return null;

        string newVal;
        foreach (DataRow row in tblItems.Rows)
        {
            // Rows are matched by BlnProfit Id. A line outside the loaded subtree, such as a child
            // of a collapsed node, falls through to the final null.
            if (row["Id"].ToString() == attributes.RowId.ToString())
            {
                newVal = String.Format(attributes.FormatExpression, row[attributes.ColumnId]);

                if (attributes.Text != newVal)
                {
                    attributes.Text = newVal;
                    return newVal;
                }
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the tree query for one type. AccData totals Amounts per BlnProfit line.
    /// BlnProfitModifiedTmp re-parents each parentless line in vwBlnProfitCalcTree under the
    /// same-type line whose Code is its ParentCode. BlnProfitModified flags lines that then have
    /// children. BlnDataTemp copies each leaf row up to every ancestor, so BlnData sums all leaves
    /// below a line, with 0 where missing. Example: leaf A with 100 under B under C gives A, B and
    /// C 100 each.
    /// </summary>
    public static string SqlItem(Tree expandedNodes, int type )
    {
        string where = "";
        // Passed first, so it fills the {0} marker before order by and filters the final rows
        // rather than the recursion.
        var typeWhere = DomainHelpers.Args("where T1.Type = {0}", type);
        if (!expandedNodes.AllExpanded)
        {
            string idList = expandedNodes.IdList;
            if (idList != "")
            {
                where = DomainHelpers.Args(" where T1.ParentId in ({0})",
                    idList);
            }
            else
            {
                where = " where 1 = 2";
            }
        }

        // In BlnProfitOrder, Sort is the type followed by '$'-joined steps of 1000 + No*10, or
        // 1001 + No*10 when SortType is not 0. Children extend the parent's 1000-based SortTmp.
        // Example: a type 1 root with No 3 sorts as "1$1030", and its child with No 2 and SortType
        // 1 as "1$1030$1021". DebitCredit negates lines with Debit 0. Q1 and Q2 add the document
        // for the lowest AdtFieldId among a line's non-accumulative accounts.
        return DomainHelpers.Args(@"
               		with Amounts (AccountId, AmountBefore, AmountCorections) as --sumos pries audito korekcijas ir korekcijos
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
	            AccData (Id, AmountBefore, AmountCorections) as -- Agreguotos saskaitu sumos ir agreguotos korekciju sumos
	            (
		            select T2.BlnProfitId, sum(T1.AmountBefore), sum(T1.AmountCorections)	
		            from Amounts T1
			            join Accounts T2 on T2.Id = T1.AccountId
		            where T2.BlnProfitId is not null 
		            group by T2.BlnProfitId
 	            ),	
	            
	            BlnProfitModifiedTmp (Id, ParentId, ClnBlnBfrAdtSum) as -- BlnProfit ivertinus aritmetines eilutes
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
	            BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum,  [Group]) as
	            (
		            select Id, ParentId, ClnBlnBfrAdtSum,  (select cast(sign(count(Id)) as bit) from BlnProfitModifiedTmp where T.Id = ParentId)
		            from  BlnProfitModifiedTmp T
	            ),
	            BlnDataTemp(Id, AmountBefore, AmountCorections, ClnBlnBfrAdtSum) as -- BlnProfit sumu dedamosios
	            (
		            --accounts agreguotos sumos ir BlnProfit sumos
		            select T2.Id, T1.AmountBefore, T1.AmountCorections, T2.ClnBlnBfrAdtSum
		            from BlnProfitModified T2
			            left join AccData T1 on T1.Id = T2.Id 
		            where T2.[Group] = 0

                    union all
            		
		            select T1.ParentId Id, T2.AmountBefore , T2.AmountCorections , convert(numeric (12, 2), T2.ClnBlnBfrAdtSum )
		            from BlnProfitModified T1 
			            join BlnDataTemp T2 on T2.Id = T1.Id
	            ),
                BlnData (Id, AmountBefore, AmountCorections,ClnBlnBfrAdtSum) as -- BlnProfit agreguotos sumos
	            (
		            select Id,  isnull(sum(AmountBefore), 0), isnull(sum(AmountCorections), 0), isnull(sum(ClnBlnBfrAdtSum), 0)
		            from BlnDataTemp
		            group by Id
	            )
	            ,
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
                    {1}
					
		        ),
	            Q1 (BlnProfitId, AdtFieldId) as
	            (
		            select BlnProfitId, min(AdtFieldId)
		            from Accounts
		            where BlnProfitId is not null
			            and AdtFieldId is not null
			            and Accumulative = 0
		            group by BlnProfitId
	            ),
	            Q2 (BlnProfitId, WebFrmFlName, Description) as
	            (
		            select BlnProfitId, T2.WebFrmFlName, T2.DocCode
		            from Q1
			            join AdtFields T1 on Q1.AdtFieldId = T1.Id
			            join vwAllDocuments T2 on T1.AcnTrnDocumentId = T2.Id
	            ),
	            DebitCredit([Debit], Mult) as
	            (
		            select 0, -1
		            union all
		            select 1,  1
		        )
	            select T1.Id,T1.ParentId, T3.Id as IdM, T3.ParentId as ParentIdM, T3.[Group] as [GroupM],
                    (select cast(sign(count(Id)) as bit)  from BlnProfit where T1.Id=ParentId) as [Group],          
                    T1.Type, T1.Name, T1.Debit, (T1.Accumulative | T3.[Group] ) as Accumulative, T4.Code FllCode,T1.Code,
		            T2.AmountBefore * T6.Mult  as RmnAftClnCrrAdtTime,
		            (T2.AmountBefore + T2.AmountCorections) * T6.Mult  as  RmnAftCrrAdtTime, 
		            T2.AmountCorections * T6.Mult   as  CrrDfr,
		            T2.ClnBlnBfrAdtSum * T6.Mult  as ClnBlnBfrAdtSum,			
                    (T2.AmountBefore + T2.AmountCorections - T2.ClnBlnBfrAdtSum) * T6.Mult  as Dfr,			
                     Q2.WebFrmFlName, Q2.Description, T4.Sort
	            from BlnProfit as T1
		            join BlnProfitOrder as T4 on T1.Id = T4.Id
		            join BlnData as T2 on T1.Id = T2.Id
					join BlnProfitModified as T3 on T3.Id = T1.Id 
		            left join Q2 on T1.Id = Q2.BlnProfitId
		            join DebitCredit T6 on T6.Debit = T1.Debit
                {0}
	            order by T4.Sort",
                        typeWhere,
                        where // Filter
        );
    }


    #endregion




    /// <summary>
    /// Throws KeyNotFoundException for any name other than RefreshAllItems or RefreshAllFooter.
    /// </summary>
    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }
}
