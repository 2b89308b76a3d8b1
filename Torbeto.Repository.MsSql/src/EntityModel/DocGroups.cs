/*
 * Maps a document group in a tree built through ParentId that owns a collection of Documents; the
 * constructor seeds both the subgroup and document collections so a new group can be filled before
 * saving.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

public class DocGroups
{
    public DocGroups()
    {
        this.DocGroups1 = new HashSet<DocGroups>();
        this.Documents = new HashSet<Documents>();
    }

    public int Id { get; set; }
    public Nullable<int> ParentId { get; set; }
    public int No { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    public virtual ICollection<DocGroups> DocGroups1 { get; set; }
    public virtual DocGroups DocGroups2 { get; set; }
    public virtual ICollection<Documents> Documents { get; set; }
}
}
