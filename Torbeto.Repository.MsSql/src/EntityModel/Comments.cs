/*
 * Maps a comment keyed by time, table id, column id and row id, with a required text, an author
 * user id and an optional document link.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class Comments
{
    /// <summary>
    /// Four-part composite key; Column Order sets the key order Entity Framework uses for Find, and
    /// the same four values cannot be saved twice.
    /// </summary>
    [Key]
    [Column(Order = 0)]
    public DateTime DtTime { get; set; }

    [Key]
    [Column(Order = 1)]
    [StringLength(100)]
    public string TableId { get; set; }

    [Key]
    [Column(Order = 2)]
    [StringLength(100)]
    public string ColumnId { get; set; }

    /// <summary>
    /// None keeps the database from generating RowId, so the caller supplies it.
    /// </summary>
    [Key]
    [Column(Order = 3)]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int RowId { get; set; }
    
    [Required]
    [StringLength(500)]
    public string Comment { get; set; }
    public Nullable<int> DocumentId { get; set; }
    
    [Required]
    [StringLength(10)]
    public string UserId { get; set; }

    public virtual Documents Documents { get; set; }
    public virtual Users Users { get; set; }
}
}
