/*
 * Repository for SgnDstEvaluations with tree and item views, question views, and lookup, save and
 * delete by id.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.SgnDstValuation
{
    public interface ISgnDstEvaluationRepository : IRepository<SgnDstEvaluations>
    {
        /// <summary>
        /// This overload takes a set of parent ids and an expand-all flag, and the next adds an
        /// optional evaluation id to filter question views.
        /// </summary>
        List<SgnDstEvaluationView> GetSgnDstEvaluations(int[] parentIds, bool expandAll);
        List<SgnDstEvaluationQuestionView> GetSgnDstEvaluationsQuestions(int[] parentIds, bool expandAll, int? sgnDstEvaluationId);
        List<SgnDstEvaluationItemView> GetSgnDstEvaluations(int? parentIds);
        SgnDstEvaluationItemView GetSgnDstEvaluation(int SgnDstEvaluationId);
        void SaveSgnDstEvaluation(SgnDstEvaluationItemView type);
        void DeleteSgnDstEvaluation(int id);
    }
}
