/*
 * A statement line in a ParentId tree, with pre-correction and correction amounts and a debit
 * flag.
 */
namespace Torbeto.Domain
{
    public class BalanceProfitLine
    {
        public int Id;
        public int? ParentId;
        public string No;
        public string Name;
        public decimal AmountBeforeCorections;
        public decimal AmountCorections;
        public bool Debit;
    }

    
}
