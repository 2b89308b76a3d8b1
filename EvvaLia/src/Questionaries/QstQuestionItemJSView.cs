/*
 * Editable data for one Qst question row: its own and parent ids, the question text and answer,
 * and estimation values kept as numbers and flags.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Questionaries
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class QstQuestionItemJSView
    {
        public int? Id { set; get; }
        public int? ParentId { set; get; }
        public bool Group { set; get; }
        public int? DocumentId { set; get; }
        public int No { set; get; }
        public string Question { set; get; }
        public string MtdReference { set; get; }
        public string Answer { set; get; }
        public bool? Memorandum { set; get; }
        /// <summary>
        /// Estimation is a nullable int here, while QstQuestionJSView holds Estimation as a string.
        /// </summary>
        public int? Estimation { set; get; }
        //riskestimation
        public bool? RskIsFctEstimated { set; get; }
        /// <summary>
        /// RskAssertionId is a nullable int, where QstQuestionJSView carries RskAssertionDescr text
        /// instead.
        /// </summary>
        public int? RskAssertionId { set; get; }
        public bool? RskIsSpread { set; get; }
        public int? RskProbability { set; get; }
        public int? RskInfluence { set; get; }
        public string FllNo { set; get; }
    }
}
