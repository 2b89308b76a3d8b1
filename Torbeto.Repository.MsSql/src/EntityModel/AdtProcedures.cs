/*
 * Maps a procedure row in a tree built through ParentId, with optional links to a field, a
 * document and an assertion. Each row records target, execution and verification through user ids,
 * durations and dates. The Executed and Verified values are filled by the database.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class AdtProcedures
{
    /// <summary>
    /// Empty child set so sub-procedures can be attached before the parent is saved.
    /// </summary>
    public AdtProcedures()
    {
        this.AdtProcedures1 = new HashSet<AdtProcedures>();
    }

    public int Id { get; set; }
    public Nullable<int> ParentId { get; set; }
    public int No { get; set; }
    public bool Group { get; set; }

    [Required]
    [StringLength(1000)]
    public string Description { get; set; }
    public Nullable<int> AdtFieldId { get; set; }

    [StringLength(1000)]
    public string MtdReference { get; set; }
    public Nullable<int> DocumentId { get; set; }
    public Nullable<int> AssertionId { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> TrgDuration { get; set; }
    public Nullable<System.DateTime> TrgDate { get; set; }

    /// <summary>
    /// User ids are capped at 10 characters, the same limit as Comments.UserId.
    /// </summary>
    [StringLength(10)]
    public string ExcUserId { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> ExcDuration { get; set; }
    public Nullable<System.DateTime> ExcDate { get; set; }

    /// <summary>
    /// Computed: Entity Framework never sends this value and re-reads it after each save, so
    /// setting it in code has no lasting effect; the same holds for Verified.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public int Executed { get; set; }

    [StringLength(10)]
    public string VrfUserId { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> VrfDuration { get; set; }
    public Nullable<System.DateTime> VrfDate { get; set; }

    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public int Verified { get; set; }

    [StringLength(500)]
    public string Comment { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> Sum { get; set; }

    [StringLength(500)]
    public string Conclusion { get; set; }

    public virtual AdtFields AdtFields { get; set; }
    /// <summary>
    /// A collection and a single reference of the same type form the self-reference; with ParentId
    /// nullable, top-level procedures have no parent.
    /// </summary>
    public virtual ICollection<AdtProcedures> AdtProcedures1 { get; set; }
    public virtual AdtProcedures AdtProcedures2 { get; set; }
    public virtual Documents Documents { get; set; }
    public virtual Assertions Assertions { get; set; }
    /// <summary>
    /// Two Users references, alongside the two user id columns ExcUserId and VrfUserId.
    /// </summary>
    public virtual Users Users { get; set; }
    public virtual Users Users1 { get; set; }
}
}
