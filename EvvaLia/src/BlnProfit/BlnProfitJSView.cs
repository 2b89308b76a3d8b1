/*
 * Display form of a BlnProfit row, with the same identity and flag fields as BlnProfitItemJSView
 * but with type, code type and sort type given as text.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.BlnProfit
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public  class BlnProfitJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public string Code { set; get; }

        public int No { set; get; }

        public string Name { set; get; }

        public string TypeText { set; get; }

        public string CodeTypeText { set; get; }

        public string SortTypeText { set; get; }

        public bool Debit { set; get; }

        public bool Accumulative { set; get; }

        public bool AdtPrgSmrGroup { set; get; }

        public int? SgnLvlGroupId { set; get; }

        public string FllNo { set; get; }

        /// <summary>
        /// Group and SgnLvlGrpDescription exist only in this view, not in BlnProfitItemJSView.
        /// </summary>
        public bool Group { set; get; }

        public string SgnLvlGrpDescription { set; get; } 
    }
}
