/*
 * Produces the cells of a report that compares an account's running balance with a second running
 * balance built from SclScrTurnovers. A cell's CallFunction picks a handler through CalcCellValue.
 * WriteData runs both queries and caches the results in fields. ReadData and ReadSum then format
 * values from those cached tables. WriteData must therefore run before either read, and the reads
 * return empty text until it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LantaVio;
using System.Data;

public class SclScrTurnoversCells : IFieldRefresh
{
    /// <summary>
    /// Maps each CallFunction name to its handler; an unknown name makes the dictionary indexer
    /// throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, CalcCellValue> listValueFunctions;
    private DataTable sclScrTurnoversService;
    private DataTable sclScrTurnoversServiceSum;
    /// <summary>
    /// Last month row's running IntBalance; set by RecalculateFields and subtracted in ReadSum.
    /// </summary>
    private decimal sclScrTurnovers;

    public SclScrTurnoversCells()
    {
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
             { "WriteData", WriteData },
             { "ReadData", ReadData },
             { "ReadSum", ReadSum },
        };
    }

    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }

    /// <summary>
    /// Always returns null; its effect is refreshing the cached tables. If either query fails, both
    /// caches are cleared, so the reads yield empty text.
    /// </summary>
    public string WriteData(CellAttributes attributes)
    {
        try
        {
            sclScrTurnoversService = RecalculateFields();
            sclScrTurnoversServiceSum = DbServer.Main.GetDataTable(SQLSclScrIntBalance());


        }
        catch
        {
            sclScrTurnoversService = sclScrTurnoversServiceSum = null;
        }

        return null;
    }

    public string ReadData(CellAttributes attributes)
    {
        if (sclScrTurnoversService != null)
        {
            var TBL = sclScrTurnoversService;
            foreach (DataRow row in TBL.Rows)
            {
                // The opening-balance row has a null Id; it only answers the DfrGrowing cell of
                // row 0.
                if (row["Id"] is DBNull)
                {
                    if (attributes.RowId.ToString() == "0" && attributes.ColumnId == "DfrGrowing")
                        return String.Format(attributes.FormatExpression, row[attributes.ColumnId]);
                }

                if (row["Id"].ToString() == attributes.RowId.ToString())
                    return String.Format(attributes.FormatExpression, row[attributes.ColumnId]);
            }
            return "";
        }
        else
            return "";
    }

    public string ReadSum(CellAttributes attributes)
    {
        if (sclScrTurnoversServiceSum != null)
        {
            var TBL = sclScrTurnoversServiceSum;
            // Example: end balance 500 and last running IntBalance 420 give 80.
            return String.Format(attributes.FormatExpression, ((decimal)TBL.Rows[0]["SclScrEndBalance"] - sclScrTurnovers));

        }
        return "";
    }

    /// <summary>
    /// Turns the per-month net amounts from SQLMain into running totals. Each row reads the row
    /// before it, so the null-Id opening row must come first. Example: previous IntBalance 100,
    /// Credit 30, Debit 10 gives 120; previous SclScrIntBalance 90 plus 5 gives 95; DfrGrowing 25;
    /// a previous DfrGrowing of 10 gives MthDfr 15.
    /// </summary>
    private DataTable RecalculateFields()
    {
        DataTable SclScrTurnovers = DbServer.Main.GetDataTable(SQLMain());

        for (int i = 0; i < SclScrTurnovers.Rows.Count; i++)
        {
            DataRow row = SclScrTurnovers.Rows[i];
            row.BeginEdit();
            if (!(row["Id"] is DBNull))
            {
                row["IntBalance"] = (decimal)SclScrTurnovers.Rows[i - 1]["IntBalance"] + ((decimal)row["Credit"] - (decimal)row["Debit"]);
                row["SclScrIntBalance"] = (decimal)SclScrTurnovers.Rows[i - 1]["SclScrIntBalance"] + ((decimal)row["SclScrCredit"] - (decimal)row["SclScrDebit"]);
                row["DfrGrowing"] = (decimal)row["IntBalance"] - (decimal)row["SclScrIntBalance"];
                row["MthDfr"] = (decimal)row["DfrGrowing"] - (decimal)SclScrTurnovers.Rows[i - 1]["DfrGrowing"];
                // Only the last row sets the field; if that row has a null Id, the field keeps its
                // earlier value.
                if (i == SclScrTurnovers.Rows.Count - 1)
                {
                    sclScrTurnovers = (decimal)row["IntBalance"];
                }
            }
            row.EndEdit();
        }
        return SclScrTurnovers;
    }


    private string SQLMain()
    {
        // The first union branch is the opening row, with MonthId 0 and balances from Accounts and
        // Settings. The second branch gives one row per month that has both an AccMonthTrnDC entry
        // and a SclScrTurnovers entry. Q1 negates Credit.
        return @"
			with Q1(Id, AccountId, MonthId, MonthNo, MonthName, Credit, Debit) as
			(
				select T1.Id, T1.AccountId, T1.MonthId, T2.No, T2.Description, -T1.Credit, T1.Debit
				from AccMonthTrnDC T1
					join Months T2 on T1.MonthId = T2.No
				where T1.AccountId in (select SclScrPblAccountId from Settings)		
			),
			Q2(Id, MonthId, MonthName, Credit, SclScrCredit, Dfr, Debit, SclScrDebit, Dfr2, IntBalance, SclScrIntBalance, DfrGrowing, MthDfr) as
			(

				select null, 0,'Likutis', null, null, null, null, null, null, isnull(-T1.IntBalance, 0), isnull(T2.SclScrIntBalance, 0),
					isnull(-T1.IntBalance, 0) - isnull(T2.SclScrIntBalance, 0), null
				from Accounts T1
					join Settings T2 on T1.Id = T2.SclScrPblAccountId
				where T1.Id = (select SclScrPblAccountId from Settings)

				union all

				select T2.Id, Q1.MonthId, Q1.MonthName, isnull(Q1.Credit, 0) , isnull(-T2.Credit, 0) , isnull(Q1.Credit, 0) + isnull(T2.Credit, 0),
					isnull(Q1.Debit, 0), isnull(T2.Debit, 0), isnull(Q1.Debit, 0) - isnull(T2.Debit, 0),
					(isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0)),
					(isnull(T2.Credit, 0) - isnull(T2.Debit, 0)),
					(isnull(T3.IntBalance, 0) + (isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0))) - isnull(T4.SclScrIntBalance, 0) + (isnull(T2.Credit, 0) - isnull(T2.Debit, 0)),
					((isnull(T3.IntBalance, 0) + (isnull(Q1.Credit, 0) - isnull(Q1.Debit, 0))) - isnull(T4.SclScrIntBalance, 0) + (isnull(T2.Credit, 0) - isnull(T2.Debit, 0))) - (isnull(T3.IntBalance, 0) - isnull(T4.SclScrIntBalance, 0))
				from Q1
					join SclScrTurnovers T2 on Q1.MonthId = T2.MonthId
					cross join Accounts T3
					cross join Settings T4
				where T3.Id = (select SclScrPblAccountId from Settings)
			)
			select *
			from Q2
			order by MonthId
        ";
    }

    private string SQLSclScrIntBalance()
    {
        // Gives one row per Settings row; ReadSum reads only the first.
        return @"select isnull(SclScrEndBalance, 0) SclScrEndBalance from Settings";
    }
}
