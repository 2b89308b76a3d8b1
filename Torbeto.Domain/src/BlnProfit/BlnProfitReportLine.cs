/*
 * One output line of BlnProfitCalculator, holding balances as DebitCredit pairs plus tree, type
 * and group data. Its DfrView turns those pairs into a single difference for display.
 */
using Torbeto.Domain.Documents;
using Torbeto.Domain.Types;
using System.Collections.Generic;

namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitReportLine : IParent, IsDebit
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Accumulative { get; set; }
        public string WebFrmFlName { get; set; }
        public string WebFrmDescription { get; set; }
        /// <summary>
        /// Set from the line's AmountBefore, then replaced by the calculator with the total over
        /// the line's children.
        /// </summary>
        public DebitCredit RmnAftClnCrrAdtTime { get; set; }
        /// <summary>
        /// AmountBefore plus AmountCorections before aggregation; after aggregation, the children's
        /// total.
        /// </summary>
        public DebitCredit RmnAftCrrAdtTime { get; set; }
        public DebitCredit CrrDfr { get; set; }
        public decimal? ClnBlnBfrAdtSum { get; set; }

        public bool Debit { get; set; }
        /// <summary>
        /// Adds the view values of RmnAftClnCrrAdtTime and CrrDfr, each converted by
        /// DomainHelpers.ToViewValue with TypeId cast to BlnPrfType, then subtracts
        /// ClnBlnBfrAdtSum, with null counted as 0.
        /// </summary>
        public decimal DfrView
        {
            get
            {
                return DomainHelpers.ToViewValue(RmnAftClnCrrAdtTime, (BlnPrfType)TypeId) + DomainHelpers.ToViewValue(CrrDfr, (BlnPrfType)TypeId) - (ClnBlnBfrAdtSum.GetValueOrDefault());
            }
        }
        /// <summary>
        /// Set by the calculator when any input row names this line's Id as its ParentId.
        /// </summary>
        public bool Group { get; set; }
        public int TypeId { get; set; }
        public string Sort { get; set; }
        public bool IsTotal { get; set; }
        public int? SgnLvlGroupId { get; set; }
    }
}
