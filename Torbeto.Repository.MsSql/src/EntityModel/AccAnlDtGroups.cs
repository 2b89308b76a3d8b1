/*
 * Maps a group that owns AccAnlData rows and is linked many-to-many with AccAnlDtTypes, each side
 * holding a collection of the other.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class AccAnlDtGroups
{
    public AccAnlDtGroups()
    {
        this.AccAnlData = new HashSet<AccAnlData>();
        this.AccAnlDtTypes = new HashSet<AccAnlDtTypes>();
    }

    /// <summary>
    /// Not an identity column: the caller must assign Id before insert, and a duplicate value fails
    /// at SaveChanges on the primary key.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }
    public int SgnCondition { get; set; }
    
    public virtual ICollection<AccAnlData> AccAnlData { get; set; }
    public virtual ICollection<AccAnlDtTypes> AccAnlDtTypes { get; set; }
}
}
