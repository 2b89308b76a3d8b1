/*
 * Debit and credit pair with derived side, remainder and sign, and operators that treat a null
 * operand as zero.
 */
namespace Torbeto.Domain.BlnProfit
{
    public class DebitCredit
    {
        public decimal Debit;
        public decimal Credit;

        /// <summary>
        /// Ties count as debit: Debit 50, Credit 50 gives true, Remainder 0 and GetSign 1.
        /// </summary>
        public bool IsRemainderDebit
        {
            get { return Debit >= Credit; }
        }

        /// <summary>
        /// Never negative when both fields are non-negative: Debit 30, Credit 80 gives 50 with
        /// GetSign -1.
        /// </summary>
        public decimal Remainder
        {
            get
            {
                if (IsRemainderDebit)
                    return Debit - Credit;
                return Credit - Debit;
            }
        }

        public int GetSign
        {
            get { return IsRemainderDebit ? 1 : -1; }
        }

        /// <summary>
        /// Always returns a new object and changes neither operand; null + null gives 0 and 0.
        /// </summary>
        public static DebitCredit operator +(DebitCredit c1, DebitCredit c2)
        {
            return new DebitCredit
            {
                Debit = (c1 != null ? c1.Debit : 0) + (c2 != null ? c2.Debit : 0),
                Credit = (c1 != null ? c1.Credit : 0) + (c2 != null ? c2.Credit : 0)
            };
        }

        /// <summary>
        /// Subtracts field by field, so a result can hold negative Debit or Credit.
        /// </summary>
        public static DebitCredit operator -(DebitCredit c1, DebitCredit c2)
        {
            return new DebitCredit
            {
                Debit = (c1 != null ? c1.Debit : 0) - (c2 != null ? c2.Debit : 0),
                Credit = (c1 != null ? c1.Credit : 0) - (c2 != null ? c2.Credit : 0)
            };
        }

        /// <summary>
        /// Scales both fields by value; a null operand gives 0 and 0.
        /// </summary>
        public static DebitCredit operator *(DebitCredit c1, decimal value)
        {
            return new DebitCredit
            {
                Debit = (c1 != null ? c1.Debit : 0) * value,
                Credit = (c1 != null ? c1.Credit : 0) * value
            };
        }
    }
}
