/*
 * Row for one question attached to an evaluation through SgnDstEvlId and nested by Id and
 * ParentId, with Sort and FllNo strings and free-text Description, Comment and InbConclusion.
 */
using Torbeto.Domain.Documents;

namespace Torbeto.Domain.SgnDstValuation
{
    public class SgnDstEvaluationQuestionView : IParent, IReqursiveNo
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string InbConclusion { get; set; }
        public int? SgnDstEvlId { get; set; }
        public string Sort { get; set; }
        public string FllNo { get; set; }
        public int No { get; set; }
        public bool Group { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
    }
}
