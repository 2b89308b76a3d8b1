/*
 * Turns a flat list of BlnProfit rows into report lines, then replaces each line's amounts with
 * totals over its children. A first pass builds one line per row, marks lines that some row names
 * as parent as groups, and fills before and after-correction balances from the per-Id amount
 * dictionary. A second pass calls DomainHelpers.SumChilds for four amounts per line into a
 * separate map keyed by Id, and a third copies those totals back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitCalculator
    {
        /// <summary>
        /// Maps the debit flag to +1 and anything else to -1.
        /// </summary>
        private int GetBlnTypeSign(bool debit)
        {
            if (debit)
                return 1;
            return -1;
        }

        /// <summary>
        /// Any row with a null Id throws at Id.Value, and two rows with the same Id make sums.Add
        /// throw ArgumentException.
        /// </summary>
        public BlnProfitResult Calculate(List<BlnProfit> input, Dictionary<int, BlnProfitAmount> dicBlnProfitAmounts)
        {
            BlnProfitResult result = new BlnProfitResult();
            // Set of every Id that some row uses as its ParentId; a line whose Id is in it becomes
            // a Group.
            HashSet<int> parentIds = new HashSet<int>(input.Where(s => s.ParentId.HasValue).Select(s => s.ParentId.Value).Distinct());

            foreach (BlnProfit item in input)
            {
                BlnProfitAmount amount = null;
                // Rows with no amount entry leave the three DebitCredit members null.
                if (dicBlnProfitAmounts.ContainsKey(item.Id.Value))
                {
                    amount = dicBlnProfitAmounts[item.Id.Value];
                }

                BlnProfitReportLine line = new BlnProfitReportLine
                {
                    Id = item.Id,
                    ParentId = item.ParentId,
                    Code = item.Code,
                    Name = item.Name,
                    Group = parentIds.Contains(item.Id.Value),
                    Accumulative = parentIds.Contains(item.Id.Value) | item.Accumulative,
                    Debit = item.Debit,
                    ClnBlnBfrAdtSum = item.ClnBlnBfrAdtSum,
                    TypeId = item.Type,
                    SgnLvlGroupId = item.SgnLvlGroupId
                };

                if (amount != null)
                {
                    line.RmnAftClnCrrAdtTime = amount.AmountBefore;
                    // Example: before Debit 100, Credit 20 plus corrections Debit 5, Credit 30
                    // gives Debit 105, Credit 50, a debit remainder of 55.
                    line.RmnAftCrrAdtTime = amount.AmountBefore + amount.AmountCorections;
                    line.CrrDfr = amount.AmountCorections;
                }

                result.BlnProfitReportLines.Add(line);
            }

            // Children of each parent Id, used by SumChilds to find the lines under a given line.
            Dictionary<int, List<BlnProfitReportLine>> childrenByParent = result.BlnProfitReportLines
                .Where(s => s.ParentId.HasValue)
                .GroupBy(s => s.ParentId.Value)
                .ToDictionary(s => s.Key, s => s.ToList());

            // Totals go into a separate map and are copied back only after this loop, so every
            // SumChilds call sees the lines' own values rather than totals already written to
            // other lines.
            Dictionary<int?, BlnProfitReportLine> sums = new Dictionary<int?, BlnProfitReportLine>();
            foreach (BlnProfitReportLine line in result.BlnProfitReportLines)
            {
                BlnProfitReportLine sum = new BlnProfitReportLine { Id = line.Id };
                sum.RmnAftClnCrrAdtTime = DomainHelpers.SumChilds<BlnProfitReportLine>(line, childrenByParent, a => a.RmnAftClnCrrAdtTime, 0);
                sum.RmnAftCrrAdtTime = DomainHelpers.SumChilds<BlnProfitReportLine>(line, childrenByParent, a => a.RmnAftCrrAdtTime, 0);
                sum.CrrDfr = DomainHelpers.SumChilds<BlnProfitReportLine>(line, childrenByParent, a => a.CrrDfr, 0);
                // A null before-audit sum counts as 0 here.
                sum.ClnBlnBfrAdtSum = DomainHelpers.SumChilds<BlnProfitReportLine>(line, childrenByParent, a => a.ClnBlnBfrAdtSum.GetValueOrDefault(), 0);
                sums.Add(sum.Id, sum);
            }

            // Overwrites each line's four amounts with its computed total; Code, Name, flags and
            // ids stay unchanged.
            foreach (BlnProfitReportLine line in result.BlnProfitReportLines)
            {
                BlnProfitReportLine sum = sums[line.Id];
                line.RmnAftClnCrrAdtTime = sum.RmnAftClnCrrAdtTime;
                line.RmnAftCrrAdtTime = sum.RmnAftCrrAdtTime;
                line.CrrDfr = sum.CrrDfr;
                line.ClnBlnBfrAdtSum = sum.ClnBlnBfrAdtSum;
            }

            return result;
        }
    }
}
