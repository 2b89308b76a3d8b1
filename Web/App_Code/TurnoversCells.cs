/*
 * Serves account turnover figures to grid cells. CalcCellValue maps a CallFunction name to a
 * method. Each method runs SQLAcnTurnovers for the account whose id is the cell's RowId and
 * formats one column of the first row. Nothing is cached, so every cell runs the whole query
 * again. Each method returns an empty string when the query yields no row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;


public class TurnoversCells: IFieldRefresh
{
    /// <summary>
    /// Some keys differ from method names; for example, "getDebitSum" calls getAccTurnoverMonthSumD
    /// and "getCreditSum" calls getAccTurnoverMonthSumC.
    /// </summary>
    Dictionary<string, CalcCellValue> listValueFunctions;
	public TurnoversCells() 
	{

        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
            { "getDebitSum", getAccTurnoverMonthSumD},
            { "getCreditSum",getAccTurnoverMonthSumC},
            {"getRemainderIntBalance", getRemainderIntBalance},
            {"getEndBalanceD", getEndBalanceD},
            {"getRemainderLstDay", getRemainderLstDay},
            {"getRmnAftClientCorrection", getRmnAftClientCorrection},
            {"AftClnCrcLstDayRemaining", AftClnCrcLstDayRemaining},
            {"getDiff", getDiff}
        };
    }

    /// <summary>
    /// Methods come in pairs. The CellAttributes form passes RowId as the account id along with
    /// FormatExpression, and the int form runs the query and can be called directly.
    /// </summary>
    public string getAccTurnoverMonthSumD(CellAttributes cellAttributes)
    {
        return getAccTurnoverMonthSumD(cellAttributes.RowId, cellAttributes.FormatExpression);
    }
    public string getAccTurnoverMonthSumD(int accDataId, string formatExpression)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        // For an id with no Accounts row the table is empty, so "" comes back.
        if (dataTable.Rows.Count > 0)
            return String.Format(formatExpression, dataTable.Rows[0]["YrDebitSum"]);
        return "";
    }
    public string getAccTurnoverMonthSumC(CellAttributes cellAttributes)
    {
        return getAccTurnoverMonthSumC(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string getAccTurnoverMonthSumC(int accDataId, string formatExpression)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        if (dataTable.Rows.Count > 0)
            return String.Format(formatExpression, dataTable.Rows[0]["YrCreditSum"]);
        return "";
    }

    public string getRemainderIntBalance(CellAttributes cellAttributes)
    {
        return getRemainderIntBalance(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string getRemainderIntBalance(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["IntBalance"]);
        return "";
    }

    public string getEndBalanceD(CellAttributes cellAttributes)
    {
        return getEndBalanceD(cellAttributes.RowId, cellAttributes.FormatExpression);
    }
    public string getEndBalanceD(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["EndBalance"]);
        return "";
    }

    public string getRemainderLstDay(CellAttributes cellAttributes)
    {
        return getRemainderLstDay(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string getRemainderLstDay(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["RmnLstDay"]);
        return "";
    }

    public string getRmnAftClientCorrection(CellAttributes cellAttributes)
    {
        return getRmnAftClientCorrection(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string getRmnAftClientCorrection(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        // Reads the remainder after client corrections only.
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["RmnAftClnCrrAdtTime"]);
        return "";
    }

    public string AftClnCrcLstDayRemaining(CellAttributes cellAttributes)
    {
        return AftClnCrcLstDayRemaining(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string AftClnCrcLstDayRemaining(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        // Reads the remainder after client corrections plus both kinds of AccAnlData corrections.
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["RmnAftCrrAdtTime"]);
        return "";
    }

    public string getDiff(CellAttributes cellAttributes)
    {
        return getDiff(cellAttributes.RowId, cellAttributes.FormatExpression);
    }

    public string getDiff(int accDataId, string formatString)
    {
        System.Data.DataTable dataTable = DbServer.Main.GetDataTable(SQLAcnTurnovers(accDataId));
        // Column lookup in a DataTable falls back to a case-insensitive match, so this reads the
        // DfrAftCorrections column.
        if (dataTable.Rows.Count > 0)
            return String.Format(formatString, dataTable.Rows[0]["dfrAftCorrections"]);
        return "";
    }

    /// <summary>
    /// The int id is written into the text at every {0}. YearTurnover and the two corrections CTEs
    /// aggregate without grouping, so each yields exactly one row even with no data, and the cross
    /// joins keep one row for the account. OtherAccountCorrections negates corrections booked with
    /// this account as CrcCrsAccountId. RmnLstDay is IntBalance plus SumDebit and SumCredit. Each
    /// later remainder adds a term: client corrections, then own and other-account corrections.
    /// DfrAftCorrections finally subtracts EndBalance.
    /// </summary>
    private string SQLAcnTurnovers(int accountId)
    {
        // Example: IntBalance 1000, debits 300, credits -200, ClnCorrectionD 50, an own correction
        // of 20, and 10 booked from another account (entering as -10). These give RmnLstDay 1100,
        // RmnAftClnCrrAdtTime 1150 and RmnAftCrrAdtTime 1160, and with EndBalance 1150,
        // DfrAftCorrections 10. Only the outer select negates ClnCorrectionsC.
        return String.Format(@"
                    with YearTurnover (SumDebit, SumCredit) as
					(
						select isnull(sum(isnull(Debit, 0)), 0), isnull(sum(isnull(Credit, 0)), 0)
						from accMonthTrnDC
						where AccountId = {0}
					),
					ThisAccountCorrections (CrcAmount) as
					(
						select sum(isnull(CrcAmount, 0))
						from AccAnlData
						where AccountId = {0}
					),
					OtherAccountCorrections (CrcAmount) as
					(
						select -sum(isnull(CrcAmount, 0))
						from AccAnlData
						where CrcCrsAccountId = {0}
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
							cross join YearTurnover T2
							cross join ThisAccountCorrections T3 
							cross join OtherAccountCorrections T4
						where T1.Id = {0}
					)
					select Id, Debit, IntBalance, YrDebitSum, YrCreditSum, YrSumDfr, RmnLstDay, ClnCorrectionsD, -ClnCorrectionsC ClnCorrectionsC, ClnCorrectionsDfr,
						AnlDtNtAdtSum, RmnAftClnCrrAdtTime, AccAnlDtSumCrrRcrSum, OthFldCorrectionsAmount, RmnAftCrrAdtTime, EndBalance, DfrAftCorrections, TrnComment
					from Turnovers
                ", accountId);

    }

    /// <summary>
    /// Throws KeyNotFoundException for a name not registered in the constructor.
    /// </summary>
    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }

}
