/*
 * Display form of a Qst question. It is like QstQuestionItemJSView, but it adds Comment, impact
 * totals, Sort and RelatedDocumentName, and it holds several numeric and flag values as text.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Questionaries
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class QstQuestionJSView
    {
        public int? Id { set; get; }
        public int? ParentId { set; get; }
        public bool Group { set; get; }
        public int? DocumentId { set; get; }
        public int No { set; get; }
        public string Question { set; get; }
        public string MtdReference { set; get; }
        public string Answer { set; get; }
        public string Comment { set; get; }
        public bool? Memorandum { set; get; }
        /// <summary>
        /// Estimation, RskIsFctEstimated and the two Rsk descriptions are strings, whereas the item
        /// view keeps these as int?, bool? or an id.
        /// </summary>
        public string Estimation { set; get; }
        public string RskIsFctEstimated { set; get; }
        public string RskAssertionDescr { set; get; }
        public string RskIsSpreadDescr { set; get; }
        public int? RskProbability { set; get; }
        public int? RskInfluence { set; get; }
        /// <summary>
        /// UnitedImpact and TotalUnitedImpact are nullable and appear only in this view.
        /// </summary>
        public int? UnitedImpact { set; get; }
        public int? TotalUnitedImpact { set; get; }
        public string FllNo { set; get; }
        public string Sort { set; get; }
        public string RelatedDocumentName { set; get; }
    }

}
