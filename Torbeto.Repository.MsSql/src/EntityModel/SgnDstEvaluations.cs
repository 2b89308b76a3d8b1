/*
 * Entity for a numbered, named row with header and body descriptions. It keeps two parallel sets
 * of comment, conclusion and numeric risk level, one prefixed Cnt and one Inb. It links to
 * Accounts, to SgnDstEvlItems and to other rows of its own type through ParentId.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class SgnDstEvaluations
	{
	    /// <summary>
	    /// All three collections start empty, so navigation code can add to them or enumerate them
	    /// without null checks.
	    /// </summary>
	    public SgnDstEvaluations()
	    {
	        this.Accounts = new HashSet<Accounts>();
	        this.SgnDstEvaluations1 = new HashSet<SgnDstEvaluations>();
	        this.SgnDstEvlItems = new HashSet<SgnDstEvlItems>();
	    }
	
	    public int Id { get; set; }
	    public Nullable<int> ParentId { get; set; }
	    public int No { get; set; }
	    public bool Group { get; set; }
	
	    [Required]
	    [StringLength(300)]
	    public string Name { get; set; }
	
	    [StringLength(1000)]
	    public string HdrDescription { get; set; }
	
	    [StringLength(1000)]
	    public string Description { get; set; }
	    public bool RskLvlEstimated { get; set; }
	
	    [StringLength(500)]
	    public string CntComment { get; set; }
	
	    [StringLength(500)]
	    public string CntConclusion { get; set; }
	
	    /// <summary>
	    /// Nullable, so this level can stay unset whatever RskLvlEstimated holds, since no code
	    /// here ties the two together.
	    /// </summary>
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> CntRskLevel { get; set; }
	
	    [StringLength(500)]
	    public string InbComment { get; set; }
	
	    [StringLength(500)]
	    public string InbConclusion { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> InbRskLevel { get; set; }
	
	    public virtual ICollection<Accounts> Accounts { get; set; }
	    public virtual ICollection<SgnDstEvaluations> SgnDstEvaluations1 { get; set; }
	    public virtual SgnDstEvaluations SgnDstEvaluations2 { get; set; }
	    public virtual ICollection<SgnDstEvlItems> SgnDstEvlItems { get; set; }
	}
}
