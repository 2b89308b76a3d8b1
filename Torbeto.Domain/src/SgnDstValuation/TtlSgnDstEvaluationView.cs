/*
 * Output row of TtlSgnDstEvaluationCalculator. The factor and undetected-level fields are null
 * when the level is null or missing from the tables, and -1 when the level is negative.
 */
namespace Torbeto.Domain.SgnDstValuation
{
    public class TtlSgnDstEvaluationView
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string FllNo { get; set; }
        public bool Group { get; set; }
        public string Name { get; set; }
        public bool RskLvlEstimated { get; set; }
        public double? MaxRiskPrc { get; set; }
        public double? MaxRiskRFactor { get; set; }
        public int? UnitedRskLevel { get; set; }
        public double? UnitedRskFactor { get; set; }
        public int? UndetectedRskLevel { get; set; }
        public double? UndetectedRskFactor { get; set; }
    }
}
