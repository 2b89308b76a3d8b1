/*
 * Produces the text for calculated report cells by running one SQL query built from the cell's
 * attributes and formatting one column of the first result row. The constructor fills a map from
 * function name to delegate. CalcCellValue resolves a cell's CallFunction through that map, and
 * the caller invokes the returned delegate with the same attributes. Every amount query signs
 * values by the account's Debit flag: when Debit is 1 values keep their sign, and when it is 0
 * they are negated.
 */
using LantaVio;
using System.Collections.Generic;
using System.Data;
using System;

public class AnalyticalDataCells : IFieldRefresh {
    /// <summary>
    /// Keys must match CellAttributes.CallFunction exactly, because the dictionary uses the default
    /// case-sensitive string comparer.
    /// </summary>
    private Dictionary<string, CalcCellValue> listValueFunctions;

    public AnalyticalDataCells() {
        listValueFunctions = new Dictionary<string, CalcCellValue>()
        {
            { "getFirstSums", new CalcCellValue(getFirstSums)},
            { "getRowDfr", new CalcCellValue(getRowDfr)},
            { "getSecondSums", new CalcCellValue(getSecondSums)},
            { "getTotalSum", new CalcCellValue(getTotalSum)}
        };
    }

    /// <summary>
    /// A CallFunction name that is not in the map makes the indexer throw KeyNotFoundException; it
    /// does not return null.
    /// </summary>
    public CalcCellValue CalcCellValue(CellAttributes attributes) {
        return listValueFunctions[attributes.CallFunction];
    }

    public string getFirstSums(CellAttributes attributes) {
        // TableId is passed as the account id and RowId as the group id, so the query returns at
        // most one row for that account and group pair.
        DataTable dt = DbServer.Main.GetDataTable(SQLAnalyticalDataGroups(attributes.TableId, attributes.RowId));
        // A group with no matching AccAnlData rows yields DBNull sums, which become 0 before
        // formatting, so a format such as "{0:N2}" shows "0.00". An empty result makes Rows[0]
        // throw.
        return string.Format(attributes.FormatExpression, dt.Rows[0][attributes.ColumnId] is DBNull ? 0 : dt.Rows[0][attributes.ColumnId]);
    }

    public string getRowDfr(CellAttributes attributes) {
        // Reads one AccAnlData row by its own id. Rows flagged IsLstYear are excluded, so such an
        // id returns no rows and Rows[0] throws.
        DataTable dt = DbServer.Main.GetDataTable(SQLAnalyticalDataGroupsItems(attributes.RowId));
        return string.Format(attributes.FormatExpression, dt.Rows[0][attributes.ColumnId] is DBNull ? 0 : dt.Rows[0][attributes.ColumnId]);
    }

    public string getSecondSums(CellAttributes attributes) {
        DataTable dt = DbServer.Main.GetDataTable(SQLAnalyticalData(attributes.RowId));
        // No DBNull check is made here because the query wraps each sum in isnull, so an account
        // with no data rows still formats as 0.
        return string.Format(attributes.FormatExpression ,dt.Rows[0][attributes.ColumnId]);
    }

    public string getTotalSum(CellAttributes attributes) {
        // Runs the same query as getSecondSums, so the column named by ColumnId decides which
        // figure appears.
        return getSecondSums(attributes);
    }

    /// <summary>
    /// Example of the sign rule: for a credit account (Debit 0) with data rows of 150 and 50,
    /// SumRegistered comes out as -200. The left join keeps the group row when no data exists,
    /// which leaves the sums null. The account id is quoted through ToSql, while the integer group
    /// id is inserted as it is.
    /// </summary>
    private string SQLAnalyticalDataGroups(string id, int AccAnlDtGroupId) {
        return string.Format(@"
                   select T4.Id, T1.Id AccountId, T1.Debit, T4.Description,
	                    case T1.Debit
		                    when 1 then sum(T5.SumRegistered)
		                    when 0 then sum(T5.SumRegistered) * -1
	                    end SumRegistered,
	                    case T1.Debit
		                    when 1 then sum(T5.SumByDocs)
		                    when 0  then sum(T5.SumByDocs) * -1
	                    end SumByDocs,
	                    case T1.Debit
		                    when 1 then sum(T5.SumDiff)
		                    when 0 then sum(T5.SumDiff) * -1
	                    end SumDiff, 
	                    case T1.Debit
		                    when 1 then sum(T5.CrcAmount)
		                    when 0 then sum(T5.CrcAmount) * -1
	                    end CrcAmount, T4.SgnCondition
                    from Accounts T1
                        join AccAnlDtTypes T2 on T1.AccAnlDtTypeId = T2.Id 
                        join AccAnlDtTypeGroups T3 on T2.Id = T3.AccAnlDtTypeId 
                        join AccAnlDtGroups T4 on T3.AccAnlDtGroupId = T4.Id 
                        left join AccAnlData T5 on T5.AccountId = T1.Id and T5.AccAnlDtGroupId = T4.Id
                    where T1.Id = {0}
                    and T4.Id = {1}
                    group by T1.Id, T1.Debit, T4.Id, T4.Description, T4.SgnCondition
                 ", id.ToSql(), AccAnlDtGroupId);
    }

    private string SQLAnalyticalDataGroupsItems(int Id) {
        return string.Format(@"
                    select T1.Id, T1.ParentId, T1.AccountId, T1.Description, T1.Notes,
	                    case T2.Debit
		                    when 1 then T1.SumRegistered
		                    when 0 then T1.SumRegistered * - 1
	                    end SumRegistered,
	                    case T2.Debit
		                    when 1 then T1.SumByDocs
		                    when 0 then T1.SumByDocs * - 1
	                    end SumByDocs,
	                    case T2.Debit
		                    when 1 then T1.SumDiff
		                    when 0 then T1.SumDiff * - 1
	                    end SumDiff,
	                    case T2.Debit
		                    when 1 then T1.CrcAmount
		                    when 0 then T1.CrcAmount * - 1
	                    end CrcAmount, T1.AllDcsPresent, T1.DcsCpPresent, T1.DcsCpArchivesNo, T1.CrcNeeded, T1.CrcCrsAccountId, T1.CrcSystematic,
	                    T1.OthNotes, T1.BgnDate, T1.EndDate, T1.Existence, T1.IsLstYear, T1.AccAnlDtGroupId, T2.Debit
                    from AccAnlData T1
                        join Accounts T2 on T1.AccountId = T2.Id
                    where T1.Id = {0}
                        and T1.IsLstYear = 0
					order by T1.BgnDate, T1.Id
                 ", Id);
    }

    /// <summary>
    /// TtlSum adds the account's AnlDtNtAdtSum to the registered total before the sign is applied.
    /// A registered sum of 300 plus 20 gives 320 for a debit account and -320 for a credit account.
    /// </summary>
    private string SQLAnalyticalData(int id) {
        return string.Format(@"
                   select T1.Id, (T1.No + ' - ' + T1.Name) as name, Accumulative, T1.AnlDtGnrComment, T1.AnlDtRsnNtAdtComment, T1.AnlDtNtAdtSum,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumRegistered),0)
                            when 0 then isnull(sum(T2.SumRegistered),0) * - 1
                        end SumRegistered,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumByDocs),0)
                            when 0 then isnull(sum(T2.SumByDocs),0) * - 1
                        end SumByDocs,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumDiff),0)
                            when 0 then isnull(sum(T2.SumDiff),0) * - 1
                        end SumDiff,
                        case T1.Debit
                            when 1 then isnull(sum(T2.CrcAmount), 0)
                            when 0 then isnull(sum(T2.CrcAmount), 0) * - 1
                        end CrcAmount,
	                    case T1.Debit
                            when 1 then (isnull(sum(T2.SumRegistered), 0) + isnull(T1.AnlDtNtAdtSum, 0))
                            when 0 then (isnull(sum(T2.SumRegistered), 0) + isnull(T1.AnlDtNtAdtSum, 0)) * - 1
                        end TtlSum
                    from Accounts T1
                            left join AccAnlData T2 on T1.id = T2.accountId 
                    where T1.Id = {0}
                    group by T1.Id, T1.No, T1.Name, Accumulative, T1.AnlDtGnrComment, T1.AnlDtRsnNtAdtComment, T1.AnlDtNtAdtSum, T1.Debit
                 ", id);
    }

    /// <summary>
    /// Totals the raw amounts of one account without applying the Debit sign, and treats null
    /// amounts as 0.
    /// </summary>
    private string SQLSecondSums(string accountId) {
        return string.Format(@"
					select  sum(isnull(SumRegistered, 0)) SumRegistered, sum(isnull(SumByDocs, 0)) SumByDocs, sum(isnull(SumDiff, 0)) SumDiff,
						sum(isnull(CrcAmount, 0)) CrcAmount
					from AccAnlData
					where AccountId = {0}
				", accountId.ToSql());
    }

    /// <summary>
    /// The inner join returns no row for an account without data rows. Grouping by the account's
    /// AnlDtNtAdtSum leaves a single row for that one account.
    /// </summary>
    private string SQLTotalSum(string accountId) {
        return string.Format(@"
					select sum(isnull(SumRegistered, 0)) + isnull(AnlDtNtAdtSum, 0) TotalSum
					from AccAnlData T1
						join Accounts T2 on T1.AccountId = T2.id
					where T2.Id = {0}
					group by AnlDtNtAdtSum
				", accountId.ToSql());
    }
}
