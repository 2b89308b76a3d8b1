/*
 * Entity of the Months table, keyed by No, a value the caller supplies because the database never
 * generates it.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("Months")]
	public class Months
	{
	    [Key]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int No { get; set; }
	    public string Description { get; set; }
	}
}
