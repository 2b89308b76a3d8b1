/*
 * Display form of a SgnDstEvaluation row. It holds the item view's ids and texts plus Cnt and Inb
 * comment, conclusion and RskLevel fields, the joined document, estimation group and assertion
 * texts, and AssTypeRowSpan.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnDstEvaluations
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnDstEvaluationJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public int No { set; get; }

        public bool Group { set; get; }

        public string Name { set; get; }

        public string HdrDescription { set; get; }

        public string Description { set; get; }

        public bool RskLvlEstimated { set; get; }

        public string CntComment { set; get; }

        public string CntConclusion { set; get; }

        /// <summary>
        /// CntRskLevel and InbRskLevel are nullable ints, each paired with a separate text
        /// property, and nothing in this type keeps the number and the text in step.
        /// </summary>
        public int? CntRskLevel { set; get; }

        public string CntRskLevelText { set; get; }

        public string InbComment { set; get; }

        public string InbConclusion { set; get; }

        public int? InbRskLevel { set; get; }

        /// <summary>
        /// InbRskLevelCalculated is bool?, so besides true and false it can be left unset; the Cnt
        /// fields have no such flag.
        /// </summary>
        public bool? InbRskLevelCalculated { set; get; }

        public string InbRskLevelText { set; get; }

        /// <summary>
        /// UnitedRskLevelText exists only as text, with no numeric counterpart in this type.
        /// </summary>
        public string UnitedRskLevelText { set; get; }

        public int? DocumentId { set; get; }

        public string DocFllNo { set; get; }

        public string DocConclusion { set; get; }

        public int? EstimationGroupId { set; get; }

        public string EstimationGroupName { set; get; }

        public int? AssertionId { set; get; }

        public int? AssertionTypeId { set; get; }

        public string AssertionDescription { set; get; }

        public string AssertionTypeDescr { set; get; }

        public int? AssTypeRowSpan { set; get; }

        public bool? IsTotalEstimation { set; get; }

        public string FllNo { set; get; }


    }
}
