/*
 * Entity mapped to vwAllReportsParts, keyed by Type, whose values the caller supplies because the
 * database never generates them.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("vwAllReportsParts")]
	public class vwAllReportsParts
	{
	    [Key]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int Type { get; set; }
	    public string Description { get; set; }
	}
}
