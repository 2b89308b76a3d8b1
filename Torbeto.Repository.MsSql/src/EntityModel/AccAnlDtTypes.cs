/*
 * Maps a type row that Accounts can point to through AccAnlDtTypeId and that is linked
 * many-to-many with AccAnlDtGroups.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class AccAnlDtTypes
{
    public AccAnlDtTypes()
    {
        this.Accounts = new HashSet<Accounts>();
        this.AccAnlDtGroups = new HashSet<AccAnlDtGroups>();
    }

    /// <summary>
    /// As in AccAnlDtGroups, the caller supplies the key because the database does not generate it.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    
    /// <summary>
    /// Required rejects null and, under Entity Framework validation, empty strings too.
    /// </summary>
    [Required]
    [StringLength(300)]
    public string Description { get; set; }

    public virtual ICollection<Accounts> Accounts { get; set; }
    public virtual ICollection<AccAnlDtGroups> AccAnlDtGroups { get; set; }
}
}
