/*
 * Maps a row that pairs a required numeric Amount with an optional Quantity, where a null Quantity
 * is distinct from zero.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class CshNotes
{
    public int Id { get; set; }

    [Column(TypeName = "numeric")]
    public decimal Amount { get; set; }
    public Nullable<int> Quantity { get; set; }
}
}
