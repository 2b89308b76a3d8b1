/*
 * Maps one Debit and Credit pair for an account in a given MonthId. Both amounts are nullable
 * numeric columns, so null means no figure rather than zero.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

[Table("AccMonthTrnDC")]
public class AccMonthTrnDC
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public int MonthId { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> Debit { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> Credit { get; set; }

    public virtual Accounts Accounts { get; set; }
}
}
