/*
 * Working row that SgnLvlGroupsCalculator updates in place. The calculator passes each error-rate
 * percentage through IfEmpty with a settings value, then overwrites the six derived amount and
 * rate fields with products of the others.
 */
namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupEvaluation
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public bool Group { get; set; }
        public int No { get; set; }
        public string Description { get; set; }
        public decimal? MinRate { get; set; }
        public decimal? MaxRate { get; set; }
        public decimal? RtIncrement { get; set; }
        public decimal? IntAmount { get; set; }
        public decimal? IntSgnLvlRate { get; set; }
        public decimal? IntSgnLvlAmount { get; set; }
        public decimal? IntPrmErrRatePrc { get; set; }
        public decimal? IntPrmErrRate { get; set; }
        public decimal? IntPrmMinErrRatePrc { get; set; }
        public decimal? IntPrmMinErrRate { get; set; }
        /// <summary>
        /// Replaced by the matching SgnLvlGroupInitialAmount value when one shares this row's Id;
        /// otherwise the supplied value feeds FnlSgnLvlAmount.
        /// </summary>
        public decimal? RmnAftCrrAdtTime { get; set; }
        public decimal? FnlSgnLvlRate { get; set; }
        public decimal? FnlSgnLvlAmount { get; set; }
        public decimal? FnlPrmErrRatePrc { get; set; }
        public decimal? FnlPrmErrRate { get; set; }
        public decimal? FnlPrmMinErrRatePrc { get; set; }
        public decimal? FnlPrmMinErrRate { get; set; }
        public string FllNo { get; set; }
        public string Sort { get; set; }

    }
}
