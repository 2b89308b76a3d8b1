/*
 * Editable SgnDstEvaluation row holding ids, numbering and texts, with links to a document, an
 * estimation group and an assertion as nullable ids.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnDstEvaluations
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnDstEvaluationItemJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public int No { set; get; }

        public bool Group { set; get; }

        public string Name { set; get; }

        public string HdrDescription { set; get; }

        public string Description { set; get; }

        /// <summary>
        /// RskLvlEstimated is a plain bool, but IsTotalEstimation is bool? and can stay unset.
        /// </summary>
        public bool RskLvlEstimated { set; get; }

        public int? DocumentId { set; get; }

        public int? EstimationGroupId { set; get; }

        public int? AssertionId { set; get; }

        public bool? IsTotalEstimation { set; get; }

        public string FllNo { set; get; }
    }
}
