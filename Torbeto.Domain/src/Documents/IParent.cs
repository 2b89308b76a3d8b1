/*
 * Settable nullable Id and ParentId for records that point at a parent record.
 */
namespace Torbeto.Domain.Documents
{
    public interface IParent
    {
        int? Id { get; set; }
        int? ParentId { get; set; }
    }
}
