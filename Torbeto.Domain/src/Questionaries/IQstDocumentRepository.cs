/*
 * Questionnaire document repository over QstDocumentView with two list queries, a lookup by id,
 * save of a view and delete by id.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Questionaries
{
    public interface IQstDocumentRepository : IRepository<QstDocumentView>
    {
        List<QstDocumentView> GetAllDocuments();
        List<QstDocumentView> GetQstDocuments();
        QstDocumentView GetQstDocument(int QstDocumentId);
        void SaveQstDocument(QstDocumentView type);
        void DeleteQstDocument(int id);
    }
}
