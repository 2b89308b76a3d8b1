/*
 * Maps an entry in a tree built through ParentId, with a number, a Group flag, a required
 * description, and optional comment, Estimation and Memorandum values.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

[Table("CstBsnInfo")]
public class CstBsnInfo
{
    public CstBsnInfo()
    {
        // Empty child set so entries can be nested under a new row before it is saved.
        this.CstBsnInfo1 = new HashSet<CstBsnInfo>();
    }

    public int Id { get; set; }
    public Nullable<int> ParentId { get; set; }
    public int No { get; set; }
    public bool Group { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }
    
    [StringLength(500)]
    public string Comment { get; set; }
    public Nullable<int> Estimation { get; set; }
    public Nullable<bool> Memorandum { get; set; }

    /// <summary>
    /// Collection and single reference of the same type; a row whose ParentId is null sits at the
    /// top of the tree.
    /// </summary>
    public virtual ICollection<CstBsnInfo> CstBsnInfo1 { get; set; }
    public virtual CstBsnInfo CstBsnInfo2 { get; set; }
}
}
