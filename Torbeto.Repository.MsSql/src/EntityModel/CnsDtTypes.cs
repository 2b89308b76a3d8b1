/*
 * Maps a type with a required description and the lines classified under it; the constructor seeds
 * the line collection so lines can be added to a new type.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class CnsDtTypes
{
    public CnsDtTypes()
    {
        this.CnsDtLines = new HashSet<CnsDtLines>();
    }

    public int Id { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    public virtual ICollection<CnsDtLines> CnsDtLines { get; set; }
}
}
