/*
 * Link row in AdtFldAssertions pairing one AdtFieldId with one AssertionId and a free-text
 * Conclusion.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.AuditFields
{
    [Table("AdtFldAssertions")]
    public class AdtFldAssertion
    {
        public int Id { get; set; }
        public int AdtFieldId { get; set; }
        public int AssertionId { get; set; }
        public string Conclusion { get; set; }
    }
}
