/*
 * Entity for a numbered group with a required Description and required MinRate, MaxRate and
 * RtIncrement values, all SQL numeric. It also holds optional Int and Fnl amounts and rates, and
 * links to a collection of BlnProfit rows.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class SgnLvlGroups
	{
	    public SgnLvlGroups()
	    {
	        this.BlnProfit = new HashSet<BlnProfit>();
	    }
	
	    public int Id { get; set; }
	    public int No { get; set; }
	
	    [Required]
	    [StringLength(300)]
	    public string Description { get; set; }
	
	    [Column(TypeName="numeric")]
	    public decimal MinRate { get; set; }
	
	    [Column(TypeName="numeric")]
	    public decimal MaxRate { get; set; }
	
	    [Column(TypeName="numeric")]
	    public decimal RtIncrement { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> IntAmount { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> IntSgnLvlRate { get; set; }
	
	    /// <summary>
	    /// Computed by the database: Entity Framework reads this value back after inserts and
	    /// updates and never sends it in its own writes, so setting it in code has no effect on
	    /// storage.
	    /// </summary>
	    [Column(TypeName="numeric")]
	    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	    public Nullable<decimal> IntSgnLvlAmount { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> FnlSgnLvlRate { get; set; }
	
	    public virtual ICollection<BlnProfit> BlnProfit { get; set; }
	}
}
