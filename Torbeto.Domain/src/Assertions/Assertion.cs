/*
 * Entity for the Assertions table; Id is nullable, and AssrTypeId optionally holds an integer type
 * key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Assertions
{
    [Table("Assertions")]
    public class Assertion
    {
        public int? Id { get; set; }
        public string Description { get; set; }
        public string MtdReference { get; set; }
        public int? AssrTypeId { get; set; }
    }

}
