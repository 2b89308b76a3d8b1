/*
 * Entity for the AssertionType table: a nullable Id with a name and a description.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Assertions
{
    [Table("AssertionType")]
    public class AssertionType
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
