/*
 * A single settable boolean Debit that types can implement.
 */
namespace Torbeto.Domain.Documents
{
    public interface IsDebit
    {
        bool Debit { get; set; }
    }
}
