/*
 * Entity of vwRoles: an Id the database never generates, a Name, and a Sort that may be null.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("vwRoles")]
	public class vwRoles
	{
	    [Key]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int Id { get; set; }
	    public string Name { get; set; }
	    public Nullable<int> Sort { get; set; }
	}
}
