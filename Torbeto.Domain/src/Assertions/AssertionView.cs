/*
 * Unmapped read model with Assertion's four fields plus AssrTypeDescription, a description text
 * carried alongside AssrTypeId.
 */
namespace Torbeto.Domain.Assertions
{
    public class AssertionView
    {
        public int? Id { get; set; }
        public string Description { get; set; }
        public string MtdReference { get; set; }
        public int? AssrTypeId { get; set; }
        public string AssrTypeDescription { get; set; }
    }
}
