/*
 * Maps one summary comment for a field, classified by an AdtPrgSmmTypes row. Both ids are
 * non-nullable, so every row needs a field and a type.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

[Table("AdtPrgSummary")]
public class AdtPrgSummary
{
    public int Id { get; set; }
    public int AdtFieldId { get; set; }
    public int AdtPrgSmmTypeId { get; set; }

    [StringLength(500)]
    public string Comment { get; set; }

    public virtual AdtFields AdtFields { get; set; }
    public virtual AdtPrgSmmTypes AdtPrgSmmTypes { get; set; }
}
}
