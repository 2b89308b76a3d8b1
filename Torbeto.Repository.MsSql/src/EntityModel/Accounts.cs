/*
 * Maps the account table at the centre of this model. An account can have a parent and child
 * accounts, and it links to a type, an evaluation, a field, a BlnProfit entry, monthly debit and
 * credit rows, AccAnlData rows and Settings. Its scalar columns hold codes, flags, balances and
 * free-text comments, with length limits that Entity Framework checks before saving. The
 * constructor gives every collection an empty set so a new account can be filled before it is
 * saved.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class Accounts
{
    public Accounts()
    {
        this.AccAnlData = new HashSet<AccAnlData>();
        this.AccAnlData1 = new HashSet<AccAnlData>();
        this.AccMonthTrnDC = new HashSet<AccMonthTrnDC>();
        this.Accounts1 = new HashSet<Accounts>();
        this.Settings = new HashSet<Settings>();
    }

    public int Id { get; set; }
    public Nullable<int> ParentId { get; set; }

    /// <summary>
    /// Code, No and Name are required and capped at the shown lengths; a longer value fails
    /// validation at SaveChanges instead of being truncated.
    /// </summary>
    [Required]
    [StringLength(10)]
    public string Code { get; set; }

    [Required]
    [StringLength(10)]
    public string No { get; set; }

    [Required]
    [StringLength(100)]
    public string Name { get; set; }
    /// <summary>
    /// Non-nullable flags default to false on a new instance, so an unset flag is stored as false.
    /// </summary>
    public bool Accumulative { get; set; }
    public bool Debit { get; set; }
    public Nullable<int> AccAnlDtTypeId { get; set; }
    public Nullable<bool> Crossable { get; set; }
    public Nullable<int> SgnDstEvaluationId { get; set; }
    public Nullable<int> AdtFieldId { get; set; }
    public Nullable<int> BlnProfitId { get; set; }

    /// <summary>
    /// Balance and correction columns are nullable, so a missing amount is stored as null, which is
    /// distinct from zero.
    /// </summary>
    [Column(TypeName = "numeric")]
    public Nullable<decimal> IntBalance { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> ClnCorrectionD { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> ClnCorrectionC { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> EndBalance { get; set; }

    [StringLength(500)]
    public string TrnComment { get; set; }

    [StringLength(500)]
    public string AnlDtGnrComment { get; set; }

    [StringLength(500)]
    public string AnlDtRsnNtAdtComment { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> AnlDtNtAdtSum { get; set; }
    public Nullable<int> FctChcUntCount { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> IndChcPositions { get; set; }

    [StringLength(500)]
    public string SlcClcComment { get; set; }

    [StringLength(500)]
    public string SlcClcConclusion { get; set; }

    /// <summary>
    /// These two AccAnlData collections pair with the two Accounts references on AccAnlData.
    /// </summary>
    public virtual ICollection<AccAnlData> AccAnlData { get; set; }
    public virtual ICollection<AccAnlData> AccAnlData1 { get; set; }
    public virtual AccAnlDtTypes AccAnlDtTypes { get; set; }
    public virtual ICollection<AccMonthTrnDC> AccMonthTrnDC { get; set; }
    /// <summary>
    /// A collection and a single reference of the same type form a self-reference; with ParentId
    /// nullable, a top-level account has no parent.
    /// </summary>
    public virtual ICollection<Accounts> Accounts1 { get; set; }
    public virtual Accounts Accounts2 { get; set; }
    public virtual AdtFields AdtFields { get; set; }
    public virtual SgnDstEvaluations SgnDstEvaluations { get; set; }
    public virtual BlnProfit BlnProfit { get; set; }
    public virtual ICollection<Settings> Settings { get; set; }
}
}
