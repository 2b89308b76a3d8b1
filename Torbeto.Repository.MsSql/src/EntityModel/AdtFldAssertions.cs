/*
 * Maps the link row between an AdtFields field and an Assertions row, with a conclusion text. Id
 * alone is the key, so nothing in this class stops two rows having the same pair.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System.ComponentModel.DataAnnotations;

public class AdtFldAssertions
{
    public int Id { get; set; }
    public int AdtFieldId { get; set; }
    public int AssertionId { get; set; }

    [StringLength(500)]
    public string Conclusion { get; set; }

    public virtual AdtFields AdtFields { get; set; }
    public virtual Assertions Assertions { get; set; }
}
}
