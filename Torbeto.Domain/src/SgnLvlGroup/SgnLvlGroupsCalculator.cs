/*
 * Works out group amounts in two steps. The BlnProfitReportLine overload sums report lines per
 * group into SgnLvlGroupInitialAmount rows. The other overload takes those rows together with the
 * evaluations and settings, fills each evaluation's derived amounts, and returns the same objects
 * in a result.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain.BlnProfit;
using Torbeto.Domain.FileSettings;
using Torbeto.Domain.Types;

namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupsCalculator
    {
        public SgnLvlGroupsResult Calculate(List<SgnLvlGroupEvaluation> input, List<SgnLvlGroupInitialAmount> sgnLvlInitialAmounts, CalculationSetting settings)
        {
            var result = new SgnLvlGroupsResult();
            // ToDictionary throws on two entries with the same Id and on an entry whose Id is
            // null.
            var sgnLvlInitialAmountsDictionary = sgnLvlInitialAmounts.ToDictionary(s => s.Id);

            foreach (var item in input)
            {
                // The item is added before it is changed; the result holds the same object, so the
                // caller's input rows are modified too.
                result.SgnLvlGroups.Add(item);

                item.IntPrmErrRatePrc = item.IntPrmErrRatePrc.IfEmpty(settings.SgnLvlIntPrmErrRate);
                item.IntPrmMinErrRatePrc = item.IntPrmMinErrRatePrc.IfEmpty(settings.SgnLvlIntMinPrmErrRate);
                item.FnlPrmErrRatePrc = item.FnlPrmErrRatePrc.IfEmpty(settings.SgnLvlFnlPrmErrRate);
                item.FnlPrmMinErrRatePrc = item.FnlPrmMinErrRatePrc.IfEmpty(settings.SgnLvlFnlMinPrmErrRate);

                // Lifted decimal arithmetic makes each product null if any operand is null.
                // Example: 1000 × 0.02 gives 20, then × 0.5 gives 10, then × 0.5 gives 5.
                item.IntSgnLvlAmount = item.IntAmount * item.IntSgnLvlRate;
                item.IntPrmErrRate = item.IntSgnLvlAmount * item.IntPrmErrRatePrc;
                item.IntPrmMinErrRate = item.IntPrmErrRate * item.IntPrmMinErrRatePrc;

                // Id.Value throws when Id is null. Only RmnAftCrrAdtTime is taken from the entry;
                // IntAmount stays as supplied on the row.
                if (sgnLvlInitialAmountsDictionary.ContainsKey(item.Id.Value))
                {
                    item.RmnAftCrrAdtTime = sgnLvlInitialAmountsDictionary[item.Id.Value].RmnAftCrrAdtTime;
                }

                item.FnlSgnLvlAmount = item.RmnAftCrrAdtTime * item.FnlSgnLvlRate;
                item.FnlPrmErrRate = item.FnlSgnLvlAmount * item.FnlPrmErrRatePrc;
                item.FnlPrmMinErrRate = item.FnlPrmErrRate * item.FnlPrmMinErrRatePrc;
            }

            return result;
        }

        public SgnLvlGroupInitialAmountResult Calculate(List<BlnProfitReportLine> input)
        {
            var result = new SgnLvlGroupInitialAmountResult();

            // Lines without a group id are skipped. Each value goes through ToViewValue with its
            // line's TypeId cast to BlnPrfType before summing.
            foreach (var item in input.Where(s => s.SgnLvlGroupId.HasValue).GroupBy(s => s.SgnLvlGroupId))
            {
                var initialAmountItem = new SgnLvlGroupInitialAmount
                {
                    Id = item.Key,
                    IntAmount = item.Sum(w => w.RmnAftClnCrrAdtTime.ToViewValue((BlnPrfType)w.TypeId)),
                    RmnAftCrrAdtTime = item.Sum(t => t.RmnAftCrrAdtTime.ToViewValue((BlnPrfType)t.TypeId)),
                };

                result.SgnLvlGroupInitialAmounts.Add(initialAmountItem);
            }

            return result;
        }
    }
}
