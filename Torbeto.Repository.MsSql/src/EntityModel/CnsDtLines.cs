/*
 * Maps a dated text line with a title, comment and note, optionally classified by a CnsDtTypes
 * row. Every column except Id is nullable, so a line can be saved before any of them is filled.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class CnsDtLines
{
    public int Id { get; set; }
    public Nullable<System.DateTime> Date { get; set; }
    
    [StringLength(500)]
    public string NoTitle { get; set; }
    
    [StringLength(500)]
    public string Comment { get; set; }
    
    [StringLength(500)]
    public string Note { get; set; }
    public Nullable<int> CnsDtTypeId { get; set; }

    public virtual CnsDtTypes CnsDtTypes { get; set; }
}
}
