/*
 * Editable SgnLvlGroup row with the same properties, in the same order, as SgnLvlGroupJSView,
 * exported as a TypeScript interface.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnLvlGroup
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnLvlGroupItemJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public bool Group { set; get; }

        public int No { set; get; }

        public string FllNo { set; get; }

        public string Description { set; get; }

        /// <summary>
        /// MinRate, MaxRate and RtIncrement are separate decimal? values, and each one can be null
        /// on its own.
        /// </summary>
        public decimal? MinRate { set; get; }

        public decimal? MaxRate { set; get; }

        public decimal? RtIncrement { set; get; }

        public decimal? IntAmount { set; get; }

        public decimal? IntSgnLvlRate { set; get; }

        public decimal? IntSgnLvlAmount { set; get; }

        public decimal? FnlSgnLvlRate { set; get; }

    }
}
