/*
 * Read-only SgnDstEvaluation lookups: by id, all of them, or the children of a parent id.
 */
using System.Collections.Generic;

namespace Torbeto.Domain
{
    public interface ISgnDstEvaluationRepository
    {
        SgnDstEvaluation Find(int id);
        List<SgnDstEvaluation> FindAll();
        List<SgnDstEvaluation> FindChilds(int parentId);
    }
}
