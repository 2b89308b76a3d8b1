/*
 * Edit form of a Qst document, with the same properties as QstDocumentInfoView and FlNo placed
 * last.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Questionaries
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class QstDocumentEditView
    {
        public int? DocId { set; get; }
        public int DocNo { set; get; }
        public string DocName { set; get; }
        public int DocGroupId { set; get; }
        /// <summary>
        /// Memorandum and the three estimation flags are nullable bools, so each one can be true,
        /// false or unset.
        /// </summary>
        public bool? Memorandum { set; get; }
        public bool? Estimation { set; get; }
        public bool? RiskEstimation { set; get; }
        public bool? OvrEstimation { set; get; }
        public string FlNo { set; get; }
    }
}
