/*
 * Holds one BlnProfit item with numeric type ids, exported as a TypeScript interface with
 * IncludeNamespace turned off.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.BlnProfit
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class BlnProfitItemJSView
    {
        public int? Id { set; get; }
        public int? ParentId { set; get; }
        public string Code { set; get; }
        public int No { set; get; }
        public string Name { set; get; }
        /// <summary>
        /// TypeId, CodeTypeId and SortTypeId are plain ints, so they read 0 when never assigned;
        /// BlnProfitJSView carries text in their place.
        /// </summary>
        public int TypeId { set; get; }
        public int CodeTypeId { set; get; }
        public int SortTypeId { set; get; }
        public bool Debit { set; get; }
        public bool Accumulative { set; get; }
        public bool AdtPrgSmrGroup { set; get; }
        public int? SgnLvlGroupId { set; get; }
        public string FllNo { set; get; }

    }
}
