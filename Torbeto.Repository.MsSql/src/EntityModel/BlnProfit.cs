/*
 * Maps a node of a BlnProfit tree built through ParentId, with a required code and name, type and
 * flag columns, optional numeric sums, and result-summary fields like those on AdtFields. The node
 * is referenced by accounts, can belong to an SgnLvlGroups row, and is the target of six separate
 * Settings collections. The constructor creates every collection so a new node can be wired up
 * before saving.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

[Table("BlnProfit")]
public class BlnProfit
{
    /// <summary>
    /// Each of the six Settings collections is a separate relationship and gets its own empty set;
    /// leaving one out would make an add to it throw a NullReferenceException.
    /// </summary>
    public BlnProfit()
    {
        this.Accounts = new HashSet<Accounts>();
        this.BlnProfit1 = new HashSet<BlnProfit>();
        this.Settings = new HashSet<Settings>();
        this.Settings1 = new HashSet<Settings>();
        this.Settings2 = new HashSet<Settings>();
        this.Settings3 = new HashSet<Settings>();
        this.Settings4 = new HashSet<Settings>();
        this.Settings5 = new HashSet<Settings>();
    }

    public int Id { get; set; }
    public Nullable<int> ParentId { get; set; }

    /// <summary>
    /// Code allows 20 characters here, twice the limit of Accounts.Code.
    /// </summary>
    [Required]
    [StringLength(20)]
    public string Code { get; set; }
    public int No { get; set; }

    [Required]
    [StringLength(100)]
    public string Name { get; set; }
    /// <summary>
    /// Type is a plain int and the other flags are bools, so this class applies no enum or range
    /// check to them.
    /// </summary>
    public int Type { get; set; }
    public bool CodeType { get; set; }
    public bool SortType { get; set; }
    public bool Debit { get; set; }
    public bool Accumulative { get; set; }

    /// <summary>
    /// All sums are nullable numeric columns, where null means no figure has been entered rather
    /// than zero.
    /// </summary>
    [Column(TypeName = "numeric")]
    public Nullable<decimal> ClnBlnBfrAdtSum { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> LstYrFnnDtSum { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> AdtYrPrognosisSum { get; set; }

    [StringLength(500)]
    public string PrgComment { get; set; }
    public bool AdtPrgSmrGroup { get; set; }

    [StringLength(500)]
    public string AdtPrgSmrComment { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> SumBfr1 { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> SumBfr2 { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> SumBfr3 { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> SumPrognosis { get; set; }
    public Nullable<bool> RslSmrExpSelection { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> RslSmrExpSlcAmount { get; set; }

    [StringLength(300)]
    public string RslSmrMstAgreed { get; set; }

    [StringLength(300)]
    public string RslSmrCrcAgreed { get; set; }
    public Nullable<System.DateTime> RslSmrCrcDate { get; set; }

    [StringLength(300)]
    public string RslSmrCorrected { get; set; }
    public Nullable<System.DateTime> RslSmrCrcVrfDate { get; set; }
    /// <summary>
    /// Optional link to SgnLvlGroups; while this is null, the SgnLvlGroups reference has no row to
    /// load.
    /// </summary>
    public Nullable<int> SgnLvlGroupId { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> SgnLvlIntAmount { get; set; }

    public virtual ICollection<Accounts> Accounts { get; set; }
    public virtual ICollection<BlnProfit> BlnProfit1 { get; set; }
    /// <summary>
    /// Single reference of the same type, paired with BlnProfit1 to form the self-reference.
    /// </summary>
    public virtual BlnProfit BlnProfit2 { get; set; }
    public virtual SgnLvlGroups SgnLvlGroups { get; set; }
    public virtual ICollection<Settings> Settings { get; set; }
    public virtual ICollection<Settings> Settings1 { get; set; }
    public virtual ICollection<Settings> Settings2 { get; set; }
    public virtual ICollection<Settings> Settings3 { get; set; }
    public virtual ICollection<Settings> Settings4 { get; set; }
    public virtual ICollection<Settings> Settings5 { get; set; }
}
}
