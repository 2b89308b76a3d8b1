/*
 * Maps a stand-alone row with a number, a required description and an optional comment, and with
 * no navigation properties.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.ComponentModel.DataAnnotations;

public class AdtConclusions
{
    public int Id { get; set; }
    public int No { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    [StringLength(500)]
    public string Comment { get; set; }
}
}
