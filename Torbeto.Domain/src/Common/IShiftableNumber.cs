/*
 * Read-only Id and ParentId, plus a writable, non-nullable integer No.
 */
namespace Torbeto.Domain.Common
{
    public interface IShiftableNumber
    {
        int? Id { get; }
        int? ParentId { get; }
        int No { get; set; }
    }
}
