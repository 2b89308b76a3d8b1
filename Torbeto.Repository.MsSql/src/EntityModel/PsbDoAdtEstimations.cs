/*
 * Entity with a required Description of up to 300 characters, optional Estimation text and a
 * nullable Memorandum flag; a nullable ParentId and references of its own type let rows link to
 * other rows.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	
	public class PsbDoAdtEstimations
	{
	    public PsbDoAdtEstimations()
	    {
	        // Starts the collection empty, so callers can add to it or enumerate it without a null
	        // check.
	        this.PsbDoAdtEstimations1 = new HashSet<PsbDoAdtEstimations>();
	    }
	
	    public int Id { get; set; }
	    public Nullable<int> ParentId { get; set; }
	    public int No { get; set; }
	    public bool Group { get; set; }
	
	    [Required]
	    [StringLength(300)]
	    public string Description { get; set; }
	
	    [StringLength(1000)]
	    public string Estimation { get; set; }
	    public Nullable<bool> Memorandum { get; set; }
	    public virtual ICollection<PsbDoAdtEstimations> PsbDoAdtEstimations1 { get; set; }
	    public virtual PsbDoAdtEstimations PsbDoAdtEstimations2 { get; set; }
	}
}
