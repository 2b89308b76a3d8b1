/*
 * Read row for one evaluation, carrying the Cnt and Inb comments, conclusions and risk levels as
 * int values, together with a combined UnitedRskLevel and the Sort and FllNo strings.
 */
namespace Torbeto.Domain.SgnDstValuation
{
    public class SgnDstEvaluationView
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public int No { get; set; }
        public bool Group { get; set; }
        public string Name { get; set; }
        public string HdrDescription { get; set; }
        public string Description { get; set; }
        public bool RskLvlEstimated { get; set; }
        public string CntComment { get; set; }
        public string CntConclusion { get; set; }
        public int? CntRskLevel { get; set; }
        public string InbComment { get; set; }
        public string InbConclusion { get; set; }
        public int? InbRskLevel { get; set; }
        public bool? InbRskLevelCalculated { get; set; }
        /// <summary>
        /// TtlSgnDstEvaluationCalculator derives all its risk factors from this value alone: only
        /// 1, 2, 3, 4, 6 and 9 map to factors, negatives yield -1, and any other value yields null.
        /// </summary>
        public int? UnitedRskLevel { get; set; }
        public int? DocumentId { get; set; }
        public int? EstimationGroupId { get; set; }
        public int? AssertionId { get; set; }
        public bool? IsTotalEstimation { get; set; }
        public string Sort { get; set; }
        public string FllNo { get; set; }
    }
}
