using System;
using System.Collections.Generic;
using LantaVio;
using System.Data;

/// <summary>
/// The cash audit's calculated cells: the totals under both tables and the difference (their
/// ColumnId names the total), and each cash note's sum, refreshed after an amount or a quantity
/// is edited.
/// </summary>
public class CshAuditCells : IFieldRefresh
{
    private Dictionary<string, CalcCellValue> listValueFunctions;

    public CshAuditCells()
    {
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
             { "ReadTotal", ReadTotal },
             { "ReadNoteSum", ReadNoteSum },
        };
    }

    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }

    public string ReadTotal(CellAttributes attributes)
    {
        DataTable tbl = DbServer.Main.GetDataTable(SQLTotals());
        return String.Format(attributes.FormatExpression, tbl.Rows.Count > 0 ? tbl.Rows[0][attributes.ColumnId] : 0);
    }

    public string ReadNoteSum(CellAttributes attributes)
    {
        return String.Format(attributes.FormatExpression, DbServer.Main.GetDataCell(SQLNoteSum(attributes.RowId)));
    }

    private string SQLTotals()
    {
        return @"
            with Q1 (CshAuditSum) as
            (
                select sum(isnull(IncAmount, 0))
                from CshAudit
            ),
            Q2 (CshNotesSum) as
            (
                select sum(Amount * isnull(Quantity, 0))
                from CshNotes
            )
            select CshAuditSum, CshNotesSum, CshAuditSum - CshNotesSum Dfr
            from Q1
                cross join Q2
        ";
    }

    private string SQLNoteSum(int id)
    {
        return String.Format("select Amount * isnull(Quantity, 0) from CshNotes where Id = {0}", id);
    }
}
