/*
 * Document repository that lists all documents, lists user documents, lists group views and gets
 * one document's info by id.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Documents
{
    public interface IDocumentRepository : IRepository<DocumentVW>
    {
        List<DocumentVW> GetAllDocuments();
        List<DocumentVW> GetUserDocuments();
        List<DocGroupView> GetDocGroupsView();
        DocumentInfo GetDocumentInfo(int documentId);
    }
}
