/*
 * Adds a settable boolean SortType to the IReqursiveNo members.
 */
namespace Torbeto.Domain.Documents
{
    public interface IReqursiveSortType : IReqursiveNo
    {
        bool SortType { get; set; }
    }
}
