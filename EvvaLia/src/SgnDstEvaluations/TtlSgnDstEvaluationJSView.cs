/*
 * Summary row for TtlSgnDstEvaluation data: ids, FllNo, the group flag, the name, MaxRiskPrc and
 * MaxRiskRFactor, and four level or factor texts.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.SgnDstEvaluations
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class TtlSgnDstEvaluationJSView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public string FllNo { set; get; }

        public bool Group { set; get; }

        public string Name { set; get; }

        /// <summary>
        /// These two values are double?, unlike the decimal? used for rates in the SgnLvlGroup
        /// views.
        /// </summary>
        public double? MaxRiskPrc { set; get; }

        public double? MaxRiskRFactor { set; get; }

        public string UnitedRskLevelText { set; get; }

        public string UnitedRskFactorText { set; get; }

        public string UndetectedRskLevelText { set; get; }

        public string UndetectedRskFactorText { set; get; }
    }
}
