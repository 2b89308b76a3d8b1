/*
 * One question row under a SgnDstEvaluation, carrying a nullable SgnDstEvlId, with Sort and FllNo
 * as strings beside the numeric No.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnDstEvaluations
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnDstEvaluationQuestionJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        /// <summary>
        /// InbConclusion is a string here, matching SgnDstEvaluationJSView.InbConclusion.
        /// </summary>
        public string InbConclusion { set; get; }

        public int? SgnDstEvlId { set; get; }

        public string Sort { set; get; }

        public string FllNo { set; get; }

        public int No { set; get; }

        public bool Group { set; get; }

        public string Description { set; get; }

        public string Comment { set; get; }

    }
}
