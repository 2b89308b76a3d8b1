/*
 * Evaluation row of a SgnLvlGroup. It holds rate bounds, Int and Fnl rates and amounts, and
 * PrmErrRate values in both Prc and plain form, all as decimal? so each one may be empty.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnLvlGroup
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class SgnLvlGroupEvaluationJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public bool Group { set; get; }

        public int No { set; get; }

        public string Description { set; get; }

        public decimal? MinRate { set; get; }

        public decimal? MaxRate { set; get; }

        public decimal? RtIncrement { set; get; }

        public decimal? IntAmount { set; get; }

        /// <summary>
        /// IntSgnLvlRateText and FnlSgnLvlRateText are strings, whereas SgnLvlGroupJSView holds
        /// IntSgnLvlRate and FnlSgnLvlRate as decimal?.
        /// </summary>
        public string IntSgnLvlRateText { set; get; }

        public decimal? IntSgnLvlAmount { set; get; }

        public string FnlSgnLvlRateText { set; get; }

        /// <summary>
        /// Each PrmErrRate and PrmMinErrRate comes as both a Prc and a plain decimal?, and no code
        /// in this type derives one from the other.
        /// </summary>
        public decimal? IntPrmErrRatePrc { set; get; }

        public decimal? IntPrmErrRate { set; get; }

        public decimal? IntPrmMinErrRatePrc { set; get; }

        public decimal? IntPrmMinErrRate { set; get; }

        public decimal? RmnAftCrrAdtTime { set; get; }

        public decimal? FnlSgnLvlRate { set; get; }

        public decimal? FnlSgnLvlAmount { set; get; }

        public decimal? FnlPrmErrRatePrc { set; get; }

        public decimal? FnlPrmErrRate { set; get; }

        public decimal? FnlPrmMinErrRatePrc { set; get; }

        public decimal? FnlPrmMinErrRate { set; get; }

        public string FllNo { set; get; }

    }
}
