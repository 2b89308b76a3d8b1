/*
 * Question repository over QstQuestionView with tree and item queries, per-document calculations,
 * and lookup, save and delete of single questions.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Questionaries
{
    public interface IQstQuestionRepository : IRepository<QstQuestionView>
    {
        List<QstQuestionView> GetQstQuestions(int documentId, int[] parentIds, bool expandAll);
        List<QstQuestionItemView> GetQstQuestions(int? documentId, int? parentId);
        /// <summary>
        /// Both calculations take a document id and return their results in dictionaries keyed by
        /// int.
        /// </summary>
        Dictionary<int, QstEstimation> CalculateEstimations(int documentId);
        Dictionary<int, TotalUnitedImpact> CalculateUnitedImpact(int documentId);

        QstQuestionItemView GetQstQuestion(int QstQuestionId);
        void SaveQstQuestion(QstQuestionItemView type);
        void DeleteQstQuestion(int id);
    }
}
