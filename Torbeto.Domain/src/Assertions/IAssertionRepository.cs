/*
 * Assertion repository adding view queries, save, delete by id and an update keyed by assertion id
 * to the generic IRepository operations.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Assertions
{
    public interface IAssertionRepository : IRepository<Assertion>
    {
        List<AssertionView> GetAssertionsView();
        AssertionView GetAssertionView(int assertionId);
        void SaveAssertion(Assertion ass);
        void UpdateAdtFldAssertions(int assertionId);
        void DeleteAssertion(int id);
    }
}
