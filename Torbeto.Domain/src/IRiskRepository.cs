/*
 * Gets a single Risk by id or lists every Risk.
 */
using System.Collections.Generic;

namespace Torbeto.Domain
{
    public interface IRiskRepository
    {
        Risk Find(int id);
        List<Risk> FindAll();
    }
}
