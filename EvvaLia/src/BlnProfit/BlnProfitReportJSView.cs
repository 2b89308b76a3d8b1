/*
 * Row of a BlnProfit report, exported as TypeScript interface data. The amounts are nullable
 * decimals, so a row can leave any of them empty, while the bool flags and TypeId always carry a
 * value.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.BlnProfit
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class BlnProfitReportJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public string Code { set; get; }

        public int No { set; get; }

        public string Name { set; get; }

        public bool Accumulative { set; get; }

        public string WebFrmFlName { set; get; }

        public string WebFrmDescription { set; get; }

        public decimal? RmnAftClnCrrAdtTime { set; get; }

        public decimal? RmnAftCrrAdtTime { set; get; }

        public decimal? CrrDfr { set; get; }

        public decimal? ClnBlnBfrAdtSum { set; get; }

        public bool Debit { set; get; }

        public decimal? Dfr { set; get; }

        public bool Group { set; get; }

        /// <summary>
        /// IsTotal and IsHeader are separate bools, so nothing in this type stops both from being
        /// true at once.
        /// </summary>
        public bool IsTotal { set; get; }

        public bool IsHeader { set; get; }

        public int TypeId { set; get; }

        public string Sort { set; get; }

    }
}
