/*
 * Interface supplying two data tables and a decimal rate for an account.
 */
using System;
using System.Data;

namespace Torbeto.Domain
{
    public interface ISignLevelEstablishmentsRepository
    {
        DataTable GetFirstTable();
        /// <summary>
        /// Either nullable average may be passed as null.
        /// </summary>
        DataTable GetSecondTable(Decimal? intAvarage, Decimal? fnlAvarage);
        Decimal GetInitialSignificantLevelRate(Int32 accountId);
    }
}
