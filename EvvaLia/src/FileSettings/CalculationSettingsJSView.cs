/*
 * Calculation settings for a file: the source user and timestamps, SgnLvl rate values, a set of
 * BlnProfit ids and SclScr balances. Every property is nullable except Id.
 */
using System;
using Reinforced.Typings.Attributes;

namespace EvvaLia.FileSettings
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class CalculationSettingsJSView
    {
        public int Id { set; get; }

        public string SrcUserId { set; get; }

        /// <summary>
        /// System is imported only for DateTime; both times are nullable, so either one may be
        /// absent.
        /// </summary>
        public DateTime? SrcImpDtTime { set; get; }

        public DateTime? SrcExpDtTime { set; get; }

        public decimal? SgnLvlIntPrmErrRate { set; get; }

        public decimal? SgnLvlIntMinPrmErrRate { set; get; }

        public decimal? SgnLvlFnlPrmErrRate { set; get; }

        public decimal? SgnLvlFnlMinPrmErrRate { set; get; }

        /// <summary>
        /// These six BlnProfit ids are nullable ints, and each one can stay empty on its own.
        /// </summary>
        public int? SlsIncBlnProfitId { set; get; }

        public int? SlsCstBlnProfitId { set; get; }

        public int? SlsExpBlnProfitId { set; get; }

        public int? AdmExpBlnProfitId { set; get; }

        public int? OthActBlnProfitId { set; get; }

        public int? FnsInvActBlnProfitId { set; get; }

        public int? SclScrPblAccountId { set; get; }

        public decimal? SclScrIntBalance { set; get; }

        public decimal? SclScrEndBalance { set; get; }

    }

}
