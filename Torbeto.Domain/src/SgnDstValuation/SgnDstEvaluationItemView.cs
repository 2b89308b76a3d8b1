/*
 * Flat row for one evaluation item in a tree, implementing IShiftableNumber: Id and ParentId link
 * it to its parent, No and Group describe its place, and DocumentId, EstimationGroup and
 * AssertionId tie it to related records.
 */
using Torbeto.Domain.Common;

namespace Torbeto.Domain.SgnDstValuation
{
    public class SgnDstEvaluationItemView : IShiftableNumber
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public int No { get; set; }
        public bool Group { get; set; }
        public string Name { get; set; }
        public string HdrDescription { get; set; }
        public string Description { get; set; }
        public bool RskLvlEstimated { get; set; }
        public int? DocumentId { get; set; }
        public int? EstimationGroup { get; set; }
        public int? AssertionId { get; set; }
        public bool? IsTotalEstimation { get; set; }
        public string FllNo { get; set; } //Hierarchy number

    }
}
