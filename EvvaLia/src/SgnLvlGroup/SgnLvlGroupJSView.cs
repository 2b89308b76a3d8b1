/*
 * Display form of a SgnLvlGroup row, identical property for property to SgnLvlGroupItemJSView,
 * with the Int and Fnl rates and amounts held as decimal?.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnLvlGroup
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnLvlGroupJSView 
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        /// <summary>
        /// Group and No are non-nullable, so they read false and 0 when not assigned.
        /// </summary>
        public bool Group { set; get; }

        public int No { set; get; }

        public string FllNo { set; get; }

        public string Description { set; get; }

        public decimal? MinRate { set; get; }

        public decimal? MaxRate { set; get; }

        public decimal? RtIncrement { set; get; }

        public decimal? IntAmount { set; get; }

        public decimal? IntSgnLvlRate { set; get; }

        public decimal? IntSgnLvlAmount { set; get; }

        public decimal? FnlSgnLvlRate { set; get; }

    }
}
