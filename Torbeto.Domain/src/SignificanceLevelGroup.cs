/*
 * Holds significance level groups and averages their rounded rate-times-amount values;
 * SelectionCalculatorBuilder uses the average for income and expense accounts.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torbeto.Domain
{
    public class SignificanceLevelGroup
    {
        public int Id;
        public string No;
        public string Description;
        public decimal MinRate;
        public decimal MaxRate;
        public decimal? IntSgnLvlRate;
        public decimal IntAmount;

        public decimal IntSgnLvlAmount
        {
            get
            {
                // Requires IntSgnLvlRate, since reading it while null throws. Example: 0.015 *
                // 123456.78 rounds to 1851.85, then taken absolute.
                return (IntSgnLvlRate.Value * IntAmount).Rnd2().Abs();
            }
        }
    }

    public class SignificanceLevelGroupAvgCalculator
    {
        private List<SignificanceLevelGroup> _SgnLvlGroups = new List<SignificanceLevelGroup>();

        public decimal IntSgnLvlAmountAvg;

        public void AddGroup(SignificanceLevelGroup group)
        {
            this._SgnLvlGroups.Add(group);
        }

        public void Calculate()
        {
            // Groups without a rate are skipped, so IntSgnLvlAmount is read only when a rate
            // exists; if no group has a rate the average is 0.
            var lst = this._SgnLvlGroups.Where(s => s.IntSgnLvlRate != null).ToList();

            if (lst.Count > 0)
            {
                this.IntSgnLvlAmountAvg = lst.Average(s => s.IntSgnLvlAmount);
            }
            else
            {
                this.IntSgnLvlAmountAvg = 0;
            }

        }
    }

    
}
