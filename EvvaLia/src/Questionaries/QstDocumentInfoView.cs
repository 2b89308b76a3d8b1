/*
 * Read form of a Qst document; its properties match QstDocumentEditView in name and type.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Questionaries
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class QstDocumentInfoView
    {
        public int? DocId { set; get; }
        /// <summary>
        /// DocNo and DocGroupId are plain ints that read 0 when unassigned, while DocId is
        /// nullable.
        /// </summary>
        public int DocNo { set; get; }
        public string FlNo { set; get; }
        public string DocName { set; get; }
        public int DocGroupId { set; get; }
        public bool? Memorandum { set; get; }
        public bool? Estimation { set; get; }
        public bool? RiskEstimation { set; get; }
        public bool? OvrEstimation { set; get; }
    }


}
