/*
 * Amounts for one BlnProfit line, supplied to BlnProfitCalculator in a dictionary keyed by line
 * Id.
 */
namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitAmount
    {
        public int BlnProfitId { get; set; }
        public DebitCredit AmountBefore { get; set; }
        /// <summary>
        /// The calculator adds this to AmountBefore for the after-correction balance and keeps it
        /// as the correction difference.
        /// </summary>
        public DebitCredit AmountCorections { get; set; }
    }
}
