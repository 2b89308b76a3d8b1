/*
 * Entity for the AccMonthTrnDC table that holds nullable debit and credit amounts for one account
 * and month, both stored as numeric columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Accounts
{
    [Table("AccMonthTrnDC")]
    public class AccMonthTrnDC
    {
        public int? Id { get; set; }

        public int AccountId { get; set; }
        public int MonthId { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Debit { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Credit { get; set; }
    }
}
