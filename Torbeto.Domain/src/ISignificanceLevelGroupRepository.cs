/*
 * Gets a SignificanceLevelGroup by its id or lists all of them.
 */
using System.Collections.Generic;

namespace Torbeto.Domain
{
    public interface ISignificanceLevelGroupRepository
    {
        SignificanceLevelGroup Find(int sngLvlGroupId);
        List<SignificanceLevelGroup> FindAll();
    }
}
