/*
 * Reads document and document-group data through TorbetoContext for display: document lists from a
 * view, a sorted flat list of groups with computed full numbers, and one document's details with
 * its group's full number. Group numbering is done by DomainHelpers, which receives a dictionary
 * of groups keyed by Id so it can look up parents by ParentId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Torbeto.Domain;
using Torbeto.Domain.Documents;
using Torbeto.Domain.FileSettings;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class DocumentsRepository : Repository<DocumentVW>, IDocumentRepository
    {
        public DocumentsRepository(TorbetoContext context) : base(context)
        {
        }

        public List<DocumentVW> GetUserDocuments()
        {
            // The user-linked document ids are loaded into memory first, and Contains then becomes
            // an IN list in the query below.
            var subselect = TorbetoContext.UserDocuments.Select(b => b.DocumentId).ToList();
            var docs = TorbetoContext.DocumentsVW.Where(c => subselect.Contains(c.Id) && c.WebFrmFlName != null && c.Group == 0);
            return docs.ToList();
        }

        public List<DocumentVW> GetAllDocuments()
        {
            var docs = TorbetoContext.DocumentsVW.Where(c => c.Group == 0);
            return docs.ToList();
        }

        public List<DocGroupView> GetDocGroupsView()
        {
            var docGroups = TorbetoContext.DocGroups.ToList();
            // Keys every group by its Id so GetFlNo and GetSort can resolve parents without
            // further queries; a repeated Id makes ToDictionary throw.
            Dictionary<int, IReqursiveNo> dicDocs = docGroups.ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);
            var viewDucGr = docGroups.Select(w => new DocGroupView()
            {
                Id = w.Id,
                No = w.No,
                FlNo = DomainHelpers.GetFlNo(w, dicDocs),
                Description = w.Description,
                ParentId = w.ParentId,
                Sort = DomainHelpers.GetSort(w, dicDocs)
            }).OrderBy(w => w.Sort);

            return viewDucGr.OrderBy(s => s.Sort).ToList();
        }

        public DocumentInfo GetDocumentInfo(int documentId)
        {
            var grp = TorbetoContext.Documents.Where(qd => qd.Id == documentId).Select(qd => new
            {
                qd.Id,
                qd.DocGroupId,
                qd.No,
                qd.Description,
                qd.Comment,
                qd.Conclusion,
                qd.RsrRmrAdtConclusion,
                qd.RsrRmrAdtReport,
                qd.RsrRmrLtrDirection
            }).FirstOrDefault();
            // First throws if no group has the document's DocGroupId.
            var firstGroup = TorbetoContext.DocGroups.First(s => s.Id == grp.DocGroupId);
            var docGroup = firstGroup;
            Dictionary<int, IReqursiveNo> dic = new Dictionary<int, IReqursiveNo>();

            // Walks from the document's group up the ParentId chain, collecting each ancestor so
            // GetFlNo sees the whole path. The counter caps the walk at twelve groups: the twelfth
            // is added while count is 11, and then the loop breaks. A group reached twice would
            // make dic.Add throw on its repeated key.
            int count = 0;
            while (docGroup != null)
            {
                dic.Add(docGroup.Id.Value, docGroup);
                if (count > 10)
                {
                    break;
                }
                count++;
                if (docGroup.ParentId.HasValue)
                {
                    docGroup = TorbetoContext.DocGroups.First(s => s.Id == docGroup.ParentId.Value);
                }
                else
                {
                    docGroup = null;
                }

            }
            return new DocumentInfo
            {
                Id = grp.Id,
                FllGroupNo = DomainHelpers.GetFlNo(firstGroup, dic),
                DocNo = grp.No,
                Description = grp.Description,
                Comment = grp.Comment,
                Conclusion = grp.Conclusion,
                RsrRmrAdtConclusion = grp.RsrRmrAdtConclusion,
                RsrRmrAdtReport = grp.RsrRmrAdtReport,
                RsrRmrLtrDirection = grp.RsrRmrLtrDirection
            };
        }
        /// <summary>
        /// Casts the base repository's context back to TorbetoContext, the type the constructor
        /// takes.
        /// </summary>
        public TorbetoContext TorbetoContext => Context as TorbetoContext;
    }
}
