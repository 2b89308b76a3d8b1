/*
 * Entity for a user keyed by a string Id of up to ten characters, with required FrsName and
 * LstName and an integer Role. It links to the AdtProcedures, Comments, Log, Settings and
 * WrkAdtPlan rows related to it.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class Users
	{
	    public Users()
	    {
	        this.AdtProcedures = new HashSet<AdtProcedures>();
	        this.AdtProcedures1 = new HashSet<AdtProcedures>();
	        this.Comments = new HashSet<Comments>();
	        this.Log = new HashSet<Log>();
	        this.Settings = new HashSet<Settings>();
	        this.WrkAdtPlan = new HashSet<WrkAdtPlan>();
	    }
	
	    [StringLength(10)]
	    public string Id { get; set; }
	
	    [Required]
	    [StringLength(50)]
	    public string FrsName { get; set; }
	
	    [Required]
	    [StringLength(50)]
	    public string LstName { get; set; }
	
	    /// <summary>
	    /// Computed by the database and not written by the application; its 101-character limit
	    /// equals the two 50-character name limits plus one.
	    /// </summary>
	    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	    [Required]
	    [StringLength(101)]
	    public string FllName { get; set; }
	    public int Role { get; set; }
	
	    public virtual ICollection<AdtProcedures> AdtProcedures { get; set; }
	    /// <summary>
	    /// A second AdtProcedures collection, so one user can take part in two distinct
	    /// relationships with that type.
	    /// </summary>
	    public virtual ICollection<AdtProcedures> AdtProcedures1 { get; set; }
	    public virtual ICollection<Comments> Comments { get; set; }
	    public virtual ICollection<Log> Log { get; set; }
	    public virtual ICollection<Settings> Settings { get; set; }
	    public virtual ICollection<WrkAdtPlan> WrkAdtPlan { get; set; }
	}
}
