/*
 * Entity holding a Debit and a Credit amount for each MonthId; both are nullable SQL numeric
 * columns, so either side may be absent.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class SclScrTurnovers
	{
	    public int Id { get; set; }
	    public int MonthId { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> Debit { get; set; }
	
	    [Column(TypeName="numeric")]
	    public Nullable<decimal> Credit { get; set; }
	}
}
