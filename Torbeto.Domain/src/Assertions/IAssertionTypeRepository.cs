/*
 * Assertion type repository that lists types, gets one by id, saves one and deletes by id, on top
 * of the generic IRepository operations.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Assertions
{
    public interface IAssertionTypeRepository : IRepository<AssertionType>
    {
        List<AssertionType> GetAssertionTypes();
        AssertionType GetAssertionType(int assertionTypeId);
        void SaveAssertionType(AssertionType type);
        void DeleteAssertionType(int id);
    }
}
