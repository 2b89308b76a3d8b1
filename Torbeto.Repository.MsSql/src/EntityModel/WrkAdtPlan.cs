/*
 * Entity for a plan row with an optional No, WrkDescription, ExcUserId and ExcDate, and an
 * optional link to a Documents row.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("WrkAdtPlan")]
	public class WrkAdtPlan
	{
	    public int Id { get; set; }
	    public Nullable<int> No { get; set; }
	
	    [StringLength(300)]
	    public string WrkDescription { get; set; }
	
	    /// <summary>
	    /// Same 10-character width as Users.Id, matching the Users navigation below.
	    /// </summary>
	    [StringLength(10)]
	    public string ExcUserId { get; set; }
	    public Nullable<System.DateTime> ExcDate { get; set; }
	    public Nullable<int> DocumentId { get; set; }
	
	    public virtual Documents Documents { get; set; }
	    public virtual Users Users { get; set; }
	}
}
