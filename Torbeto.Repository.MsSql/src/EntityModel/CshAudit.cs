/*
 * Maps a dated row with a required description, optional IncAmount and ExpAmount values, and
 * notes; both amounts are nullable, so a row can hold either, both or neither.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

[Table("CshAudit")]
public class CshAudit
{
    public int Id { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }
    public Nullable<System.DateTime> Date { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> IncAmount { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> ExpAmount { get; set; }

    [StringLength(500)]
    public string Notes { get; set; }
}
}
