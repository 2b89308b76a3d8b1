/*
 * Entity mapped to vwAccountsPrnDepth; every column except ParentDepth is nullable, and
 * ParentDepth serves as the entity key.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("vwAccountsPrnDepth")]
	public class vwAccountsPrnDepth
	{
	    public Nullable<int> Id { get; set; }
	    public Nullable<int> ParentId { get; set; }
	    public Nullable<int> Depth { get; set; }
	
	    /// <summary>
	    /// Entity Framework treats rows with equal ParentDepth as one entity.
	    /// </summary>
	    [Key]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int ParentDepth { get; set; }
	}
}
