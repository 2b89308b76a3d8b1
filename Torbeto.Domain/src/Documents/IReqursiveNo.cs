/*
 * Extends IParent with a settable, non-nullable integer No.
 */
namespace Torbeto.Domain.Documents
{
    public interface IReqursiveNo: IParent
    {
        int No { get; set; }
    }
}
