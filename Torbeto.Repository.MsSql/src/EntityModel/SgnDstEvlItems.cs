/*
 * Entity for a numbered item that can belong to an SgnDstEvaluations row. It can also link to
 * other items of its own type through ParentId.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	
	public class SgnDstEvlItems
	{
	    public SgnDstEvlItems()
	    {
	        this.SgnDstEvlItems1 = new HashSet<SgnDstEvlItems>();
	    }
	
	    public int Id { get; set; }
	    public Nullable<int> ParentId { get; set; }
	    /// <summary>
	    /// Nullable, so an item may exist without an evaluation; it pairs with the
	    /// SgnDstEvaluations navigation below.
	    /// </summary>
	    public Nullable<int> SgnDstEvaluationId { get; set; }
	    public int No { get; set; }
	    public bool Group { get; set; }
	
	    [Required]
	    [StringLength(300)]
	    public string Description { get; set; }
	
	    [StringLength(500)]
	    public string Comment { get; set; }
	
	    public virtual SgnDstEvaluations SgnDstEvaluations { get; set; }
	    public virtual ICollection<SgnDstEvlItems> SgnDstEvlItems1 { get; set; }
	    public virtual SgnDstEvlItems SgnDstEvlItems2 { get; set; }
	}
}
