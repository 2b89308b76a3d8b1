/*
 * Maps an assertion with a required description and an optional method reference, and collects the
 * field links and procedures that point at it; the constructor seeds both collections as empty
 * sets.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

public class Assertions
{
    public Assertions()
    {
        this.AdtFldAssertions = new HashSet<AdtFldAssertions>();
        this.AdtProcedures = new HashSet<AdtProcedures>();
    }

    public int Id { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    [StringLength(1000)]
    public string MtdReference { get; set; }

    public virtual ICollection<AdtFldAssertions> AdtFldAssertions { get; set; }
    public virtual ICollection<AdtProcedures> AdtProcedures { get; set; }
}
}
