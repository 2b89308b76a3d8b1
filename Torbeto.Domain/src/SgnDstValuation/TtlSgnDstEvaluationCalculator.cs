/*
 * Turns evaluation rows into total-evaluation rows by mapping each row's UnitedRskLevel through
 * three fixed lookup tables. Calculate walks the input in order and builds one output row per
 * input row. It copies the identity fields and stamps the same two constants on each row. The
 * three private helpers share one rule: a null level gives null, a negative level gives -1, a
 * level found in their table gives its entry, and any other level gives null.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.SgnDstValuation
{
    public class TtlSgnDstEvaluationCalculator
    {
        /// <summary>
        /// Copied unchanged onto every output row as MaxRiskPrc and MaxRiskRFactor; no calculation
        /// in this class reads them.
        /// </summary>
        private const double MaxRiskPrc = 0.05;
        private const double MaxRiskRFactor = 3.00;

        /// <summary>
        /// These keys are the only UnitedRskLevel values that produce a factor; 0, 5, 7, 8 and
        /// anything above 9 are absent and fall through to null.
        /// </summary>
        private Dictionary<int, double> _unitedRFactorValuesMap = new Dictionary<int, double>
                                                                     {
                                                                         {1, 2.0},
                                                                         {2, 2.0},
                                                                         {3, 2.0},
                                                                         {4, 1.0},
                                                                         {6, 1.0},
                                                                         {9, 0},
                                                                     };
        /// <summary>
        /// Same keys as the united table, so a level maps in both tables or in neither; for
        /// example, level 4 gives 1.0 in the united table and 2.0 here.
        /// </summary>
        private Dictionary<int, double> _undetectedRFactorValuesMap = new Dictionary<int, double>
                                                                     {
                                                                         {1, 1.0},
                                                                         {2, 1.0},
                                                                         {3, 1.0},
                                                                         {4, 2.0},
                                                                         {6, 2.0},
                                                                         {9, 3.0},
                                                                     };

        /// <summary>
        /// Integer counterpart of the undetected factor table: each key yields the same number it
        /// has there, as an int, so 9 gives 3.
        /// </summary>
        private Dictionary<int, int> _undetectedRskLevelValuesMap = new Dictionary<int, int>
                                                                      {
                                                                          {1, 1},
                                                                          {2, 1},
                                                                          {3, 1},
                                                                          {4, 2},
                                                                          {6, 2},
                                                                          {9, 3},
                                                                      };

        /// <summary>
        /// Example: level 2 gives 2.0, level 9 gives 0, level -3 gives -1 and level 5 gives null.
        /// </summary>
        private double? CalculateUnitedRFactor(int? unitedRiskLevel)
        {
            if(!unitedRiskLevel.HasValue)
            {
                return null;
            }

            if (unitedRiskLevel < 0)
            {
                return -1;
            }
            else if (_unitedRFactorValuesMap.ContainsKey(unitedRiskLevel.Value))
            {
                return _unitedRFactorValuesMap[unitedRiskLevel.Value];
            }

            return null;
        }

        /// <summary>
        /// Same shape as CalculateUnitedRFactor but over the integer table; for instance, level 6
        /// gives 2.
        /// </summary>
        private int? CalculateUndetectedRskLevel(int? unitedRiskLevel)
        {
            if (!unitedRiskLevel.HasValue)
            {
                return null;
            }

            if (unitedRiskLevel < 0)
            {
                return -1;
            }
            else if (_undetectedRskLevelValuesMap.ContainsKey(unitedRiskLevel.Value))
            {
                return _undetectedRskLevelValuesMap[unitedRiskLevel.Value];
            }

            return null;
        }

        /// <summary>
        /// Trace for level 3: it is not null, not negative and its key is found, so 1.0 is
        /// returned; level 7 misses the table and returns null.
        /// </summary>
        private double? CalculateUndetectedRFactor(int? unitedRiskLevel)
        {
            if (!unitedRiskLevel.HasValue)
            {
                return null;
            }

            if (unitedRiskLevel < 0)
            {
                return -1;
            }
            else if (_undetectedRFactorValuesMap.ContainsKey(unitedRiskLevel.Value))
            {
                return _undetectedRFactorValuesMap[unitedRiskLevel.Value];
            }

            return null;
        }

        /// <summary>
        /// An empty list yields an empty result, and a null list throws when the foreach starts;
        /// output order matches input order.
        /// </summary>
        public List<TtlSgnDstEvaluationView> Calculate(List<SgnDstEvaluationView> sgnDstEvaluationViews)
        {
            var result = new List<TtlSgnDstEvaluationView>();


            foreach (var item in sgnDstEvaluationViews)
            {
                var ttlSgnDstEvaluationView = new TtlSgnDstEvaluationView();

                ttlSgnDstEvaluationView.Id = item.Id;
                ttlSgnDstEvaluationView.ParentId = item.ParentId;
                ttlSgnDstEvaluationView.FllNo = item.FllNo;

                ttlSgnDstEvaluationView.Name = item.Name;
                ttlSgnDstEvaluationView.Group = item.Group;

                ttlSgnDstEvaluationView.MaxRiskPrc = MaxRiskPrc;
                ttlSgnDstEvaluationView.MaxRiskRFactor = MaxRiskRFactor;

                // All three derived values are computed from the raw level and not from each
                // other, so the order of these calls does not matter.
                ttlSgnDstEvaluationView.UnitedRskLevel = item.UnitedRskLevel;
                ttlSgnDstEvaluationView.UnitedRskFactor = CalculateUnitedRFactor(item.UnitedRskLevel);
                ttlSgnDstEvaluationView.UndetectedRskLevel = CalculateUndetectedRskLevel(item.UnitedRskLevel);
                ttlSgnDstEvaluationView.UndetectedRskFactor = CalculateUndetectedRFactor(item.UnitedRskLevel);

                result.Add(ttlSgnDstEvaluationView);
            }

            return result;
        }

    }
}
