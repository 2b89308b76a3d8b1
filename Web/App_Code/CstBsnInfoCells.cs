/*
 * Supplies cell values for a tree of CstBsnInfo records and for a footer total. The constructor
 * maps three function names to methods, and CalcCellValue picks one by the cell's CallFunction.
 * WriteData must run before ReadData and ReadTotal, because it fills the two DataTable fields they
 * read. Until then, or after a failed load, both reads return empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LantaVio;
using System.Data;

public class CstBsnInfoCells : IFieldRefresh
{
    private Dictionary<string, CalcCellValue> listValueFunctions;

    /// <summary>
    /// Holds one row per record, with Estimation summed over its subtree and ChildCount, in tree
    /// order. It is null until WriteData succeeds.
    /// </summary>
    private DataTable CstBsnInfoServiceMain;
    private DataTable CstBsnInfoServiceTotal;

    public CstBsnInfoCells()
    {
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
             { "WriteData", WriteData },
             { "ReadData", ReadData },
             { "ReadTotal", ReadTotal },
        };
    }

    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        // A CallFunction name not in the dictionary makes the indexer throw KeyNotFoundException.
        return listValueFunctions[attributes.CallFunction];
    }

    public string WriteData(CellAttributes attributes)
    {
        try
        {
            // Both tables are loaded together so that the row cells and the footer come from the
            // same read.
            CstBsnInfoServiceMain = DbServer.Main.GetDataTable(SQLMain());
            CstBsnInfoServiceTotal = DbServer.Main.GetDataTable(SQLMainFooter());
        }
        catch
        {
            // If either query fails, both tables are cleared, so ReadData and ReadTotal return
            // empty strings rather than mixing old and new data.
            CstBsnInfoServiceMain = CstBsnInfoServiceTotal = null;
        }

        // Returns null because this step only loads data and shows no value itself.
        return null;
    }

    public string ReadData(CellAttributes attributes)
    {
        if (CstBsnInfoServiceMain != null)
        {
            var TBL = CstBsnInfoServiceMain;
            // The first row with a matching Id wins.
            foreach (DataRow row in TBL.Rows)
            {
                // Ids are compared as strings, so any RowId type works as long as its text matches
                // the Id column.
                if (row["Id"].ToString() == attributes.RowId.ToString())
                    return String.Format(attributes.FormatExpression, row[attributes.ColumnId]);
            }
            return "";
        }
        else
            return "";
    }


    public string ReadTotal(CellAttributes attributes)
    {
        if (CstBsnInfoServiceTotal != null)
        {
            var TBL = CstBsnInfoServiceTotal;
            if (TBL.Rows.Count > 0)
            {
                // The footer query has no grouping, so it returns a single row.
                return String.Format(attributes.FormatExpression, TBL.Rows[0][attributes.ColumnId]);
            }
            return "";
        }
        else
            return "";
    }

    private string SQLMain()
    {
        // Q1 walks down from the roots. It builds Sort from each level's No, padded to ten digits,
        // so No 3 under root 12 sorts as 0000000012 then 0000000003. It also builds Join as a
        // dotted Id path, such as 5.9. Q2 pairs each node with itself and each descendant by path
        // prefix, and the trailing dot keeps 5. from matching 51. Q3 sums Estimation over those
        // rows, counting null as 0 once more than one row is grouped.
        return @"
                with Q1 (Id, ParentId, No, [Group], Description, [Level], Sort, [Join])
				as
				(
					select Id, ParentId, No, [Group], Description, 1, convert(varchar(max), right('0000000000' + convert(varchar(10), No), 10)) Sort, convert(varchar(255), convert(varchar(255), Id) + '.')
					from CstBsnInfo
					where ParentId is null

					union all

					select T1.Id, T1.ParentId, T1.No, T1.[Group], T1.Description, [Level] + 1,  convert(varchar(max), T2.Sort + right('0000000000' + convert(varchar(10), T1.No), 10)), 
						convert(varchar(255), T2.[Join] + convert(varchar(255), T1.Id) + '.')
					from CstBsnInfo T1
						join Q1 T2 on T1.ParentId = T2.Id 
				),
				Q2 (Id, ChildId)
				as
				(
					select T1.Id, T2.Id
					from Q1 T1
						join Q1 T2 on T2.[Join] like T1.[Join] + '%'
				),
				Q3 (Id, [Sum], [Count])
				as
				(
					select T1.Id, 
						case
							when count(T2.Id) > 1 then sum(isnull(T2.Estimation, 0))
							else sum(T2.Estimation) 
						end, count(T2.Id)
					from Q2 T1
						join [CstBsnInfo] T2 on T1.ChildId = T2.Id
					group by T1.Id
				)
				select T1.Id, T1.ParentId, T3.No, T3.[Group], T1.Description, T1.Comment, 
						T2.[Sum] Estimation, T2.[Count] ChildCount, T3.[Level]
				from CstBsnInfo T1
					join Q3 T2 on T1.Id = T2.Id
					join Q1 T3 on T1.Id = T3.Id
				order by T3.Sort
            ";
    }

    private string SQLMainFooter()
    {
        // Sums Estimation over all rows at every level, counting null as 0.
        return @"
                select sum(isnull(Estimation, 0)) Estimation
				from CstBsnInfo
            ";
    }

}
