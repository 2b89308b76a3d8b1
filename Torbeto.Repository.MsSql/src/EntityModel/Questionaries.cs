/*
 * Entity for a numbered Question row with optional Answer and MtdReference text. It links
 * optionally to a Documents row through DocumentId, and to other rows of its own type through
 * ParentId.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	
	public class Questionaries
	{
	    public Questionaries()
	    {
	        // Created empty, so items can be added or enumerated before anything is loaded.
	        this.Questionaries1 = new HashSet<Questionaries>();
	    }
	
	    public int Id { get; set; }
	    public Nullable<int> ParentId { get; set; }
	    /// <summary>
	    /// Nullable, so a question can be saved without any Documents row attached.
	    /// </summary>
	    public Nullable<int> DocumentId { get; set; }
	    public int No { get; set; }
	
	    [Required]
	    [StringLength(300)]
	    public string Question { get; set; }
	    public bool Group { get; set; }
	
	    [StringLength(1000)]
	    public string MtdReference { get; set; }
	
	    [StringLength(500)]
	    public string Answer { get; set; }
	
	    public virtual Documents Documents { get; set; }
	
	    public virtual ICollection<Questionaries> Questionaries1 { get; set; }
	    public virtual Questionaries Questionaries2 { get; set; }
	}
}
