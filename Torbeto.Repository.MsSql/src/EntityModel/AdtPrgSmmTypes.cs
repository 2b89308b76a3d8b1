/*
 * Maps a type for AdtPrgSummary rows; the constructor seeds the collection of summaries so they
 * can be added to a new type.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

public class AdtPrgSmmTypes
{
    public AdtPrgSmmTypes()
    {
        this.AdtPrgSummary = new HashSet<AdtPrgSummary>();
    }

    public int Id { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    public virtual ICollection<AdtPrgSummary> AdtPrgSummary { get; set; }
}
}
