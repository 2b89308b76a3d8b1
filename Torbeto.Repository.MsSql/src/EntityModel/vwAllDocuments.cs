/*
 * Entity whose key combines CntDescription, HasRsrRmr and Group; Id and the group ids are nullable
 * and so cannot be key parts. It carries a document code, description, sort text and several
 * 500-character remark fields.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class vwAllDocuments
	{
	    public Nullable<int> Id { get; set; }
	    public Nullable<int> DocGroupId { get; set; }
	    public Nullable<int> DocGroupParentId { get; set; }
	    public string DocCode { get; set; }
	
	    [StringLength(300)]
	    public string Description { get; set; }
	
	    /// <summary>
	    /// Key order 0; rows that share all three key values map to a single tracked entity.
	    /// </summary>
	    [Key]
	    [Column(Order=0)]
	    [StringLength(300)]
	    public string CntDescription { get; set; }
	    public Nullable<int> IsExternal { get; set; }
	    public string WebFrmFlName { get; set; }
	
	    /// <summary>
	    /// Key values come from the data and are never generated by the database.
	    /// </summary>
	    [Key]
	    [Column(Order=1)]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int HasRsrRmr { get; set; }
	
	    [StringLength(500)]
	    public string RsrRmrAdtConclusion { get; set; }
	
	    [StringLength(500)]
	    public string RsrRmrAdtReport { get; set; }
	
	    [StringLength(500)]
	    public string RsrRmrLtrDirection { get; set; }
	
	    [StringLength(500)]
	    public string Comment { get; set; }
	
	    [StringLength(500)]
	    public string Conclusion { get; set; }
	    public string Sort { get; set; }
	
	    [Key]
	    [Column(Order=2)]
	    [DatabaseGenerated(DatabaseGeneratedOption.None)]
	    public int Group { get; set; }
	}
}
