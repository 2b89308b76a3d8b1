/*
 * Two persisted tree entities mapped by [Table]: evaluations and the items under them. Each item
 * points to its evaluation through SgnDstEvaluationId, and both types expose Id, ParentId, No and
 * Group through IParent and IReqursiveNo.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Torbeto.Domain.Documents;

namespace Torbeto.Domain.SgnDstValuation
{
    [Table("SgnDstEvaluations")]
    public class SgnDstEvaluations : IParent, IReqursiveNo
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
        /// <summary>
        /// Stored as decimal here, while SgnDstEvaluationView uses int, so any copy into those int
        /// fields needs an explicit cast; that cast truncates a fraction, so 2.5 becomes 2.
        /// </summary>
        public decimal? CntRskLevel { get; set; }
        public string InbComment { get; set; }
        public string InbConclusion { get; set; }
        public decimal? InbRskLevel { get; set; }
        public int? DocumentId { get; set; }
        public int? EstimationGroup { get; set; }
        public int? AssertionId { get; set; }
        public bool? IsTotalEstimation { get; set; }
    }

    [Table("SgnDstEvlItems")]
    public class SgnDstEvlItems : IParent, IReqursiveNo
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public int? SgnDstEvaluationId { get; set; }
        public int No { get; set; }
        public bool Group { get; set; }
        public string Description { get; set; }
        public string Comment{ get; set; }
    }
}
