/*
 * Entity of vwBlnProfitCalcTree linking each string Code, its key, to a ParentCode.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	[Table("vwBlnProfitCalcTree")]
	public class vwBlnProfitCalcTree
	{
	    [Key]
	    public string Code { get; set; }
	    public string ParentCode { get; set; }
	}
}
