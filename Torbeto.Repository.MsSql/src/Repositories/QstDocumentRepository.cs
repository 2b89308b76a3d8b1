/*
 * Builds QstDocumentView rows from Document records and writes them back, deriving each document's
 * full number and sort key from its document group chain. Each read first loads every DocGroup
 * into a dictionary keyed by Id, then fetches documents from the database, then computes FllNo and
 * Sort in memory with DomainHelpers. The questionnaire reads keep only documents whose
 * WebFrmFlName starts with one of four page names. SaveQstDocument fills in that name for a
 * document that has none, so the same filter finds it.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain;
using Torbeto.Domain.Documents;
using Torbeto.Domain.Questionaries;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class QstDocumentRepository : Repository<QstDocumentView>, IQstDocumentRepository
    {
        public QstDocumentRepository(TorbetoContext context) : base(context)
        {
        }

        public TorbetoContext TorbetoContext
        {
            get { return Context as TorbetoContext; }
        }

        public List<QstDocumentView> GetAllDocuments()
        {
            // DomainHelpers walks these groups by Id, and a document whose DocGroupId is not in
            // this dictionary makes the lookup below throw.
            var dicDocGroups = TorbetoContext.DocGroups.ToDictionary(s => s.Id.Value, s => (IReqursiveNo) s);

            var docs = from d in TorbetoContext.Documents
                       select d;

            // docs.ToList() runs the query first, so the DomainHelpers calls and string joins run
            // as LINQ to Objects instead of being sent to SQL.
            var documents = from d in docs.ToList()
                            select new QstDocumentView
                            {
                                Id = d.Id,
                                DocGroupId = d.DocGroupId,
                                DocNo = d.No,
                                DocName = d.Description,
                                Memorandum = d.Memorandum,
                                Estimation = d.Estimation,
                                RiskEstimation = d.RiskEstimation,
                                OvrEstimation = d.OvrEstimation,
                                Conclusion = d.Conclusion,
                                FllNo = DomainHelpers.GetFlNo(dicDocGroups[d.DocGroupId], dicDocGroups) + "." + d.No.ToString(),
                                Sort = DomainHelpers.GetSort(dicDocGroups[d.DocGroupId], dicDocGroups) + "." + d.No.ToString()
                            };

            // The ordering compares the Sort strings as text, not as numbers.
            return documents.OrderBy(s => s.Sort).ToList();
        }

        public List<QstDocumentView> GetQstDocuments()
        {
            var dicDocGroups = TorbetoContext.DocGroups.ToDictionary(s => s.Id.Value, s => (IReqursiveNo) s);

            // Only documents served by one of these four pages count as questionnaire documents.
            var docs = from d in TorbetoContext.Documents
                       where d.WebFrmFlName.StartsWith("Questionaries.aspx") ||
                             d.WebFrmFlName.StartsWith("CstBsnInfo.aspx") ||
                             d.WebFrmFlName.StartsWith("PsbDoAdtEstimations.aspx") ||
                             d.WebFrmFlName.StartsWith("IntCstData.aspx")
                       select d;

            var documents = from d in docs.ToList()
                            select new QstDocumentView
                            {
                                Id = d.Id,
                                DocGroupId = d.DocGroupId,
                                DocNo = d.No,
                                DocName = d.Description,
                                Memorandum = d.Memorandum,
                                Estimation = d.Estimation,
                                RiskEstimation = d.RiskEstimation,
                                OvrEstimation = d.OvrEstimation,
                                Conclusion = d.Conclusion,
                                FllNo = DomainHelpers.GetFlNo(dicDocGroups[d.DocGroupId], dicDocGroups) + "." + d.No.ToString(),
                                Sort = DomainHelpers.GetSort(dicDocGroups[d.DocGroupId], dicDocGroups) + "." + d.No.ToString()
                            };

            return documents.OrderBy(s => s.Sort).ToList();
        }

        public QstDocumentView GetQstDocument(int id)
        {
            var dicDocGroups = TorbetoContext.DocGroups.ToDictionary(s => s.Id.Value, s => (IReqursiveNo) s);

            var docs = from d in TorbetoContext.Documents
                       where d.Id == id && (d.WebFrmFlName.StartsWith("Questionaries.aspx") ||
                                            d.WebFrmFlName.StartsWith("CstBsnInfo.aspx") ||
                                            d.WebFrmFlName.StartsWith("PsbDoAdtEstimations.aspx") ||
                                            d.WebFrmFlName.StartsWith("IntCstData.aspx"))
                       select d;

            var dx = docs.FirstOrDefault();

            var document = new QstDocumentView
                {
                    Id = dx.Id,
                    DocGroupId = dx.DocGroupId,
                    DocNo = dx.No,
                    DocName = dx.Description,
                    Memorandum = dx.Memorandum,
                    Estimation = dx.Estimation,
                    RiskEstimation = dx.RiskEstimation,
                    OvrEstimation = dx.OvrEstimation,
                    FllNo = DomainHelpers.GetFlNo(dicDocGroups[dx.DocGroupId], dicDocGroups) + "." + dx.No.ToString()
                };

            return document;
        }

        public void SaveQstDocument(QstDocumentView qd)
        {
            Document document = null;

            // An existing document is loaded and edited in place, so columns not set below, such
            // as WebFrmFlName, keep their stored values. First throws if that Id no longer exists.
            if (qd.Id.HasValue)
            {
                document = TorbetoContext.Documents.First(x => x.Id == qd.Id.Value);
            }
            else
            {
                document = new Document();
            }

            document.Id = qd.Id;
            document.No = qd.DocNo;

            document.Description = qd.DocName;
            document.CntDescription = qd.DocName;

            document.DocGroupId = qd.DocGroupId;

            document.Memorandum = qd.Memorandum;

            document.Estimation = qd.Estimation;
            
            document.RiskEstimation = qd.RiskEstimation;

            document.OvrEstimation = qd.OvrEstimation;

            document.IsExternal = false;
            document.HasRsrRmr = false;
            
            // A null Id inserts and any other Id updates. The code below relies on this first save
            // filling in document.Id for a new row.
            TorbetoContext.Entry(document).State = document.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
            TorbetoContext.SaveChanges();

            // A second save is needed because the page name contains the Id. For example, a new
            // document saved as Id 57 gets "Questionaries.aspx?DocumentId=57", which lets
            // GetQstDocuments find it. A name that is already set is left unchanged.
            if (!document.WebFrmFlName.HasValue())
            {
                document.WebFrmFlName = string.Format("Questionaries.aspx?DocumentId={0}", document.Id.Value);
                TorbetoContext.Entry(document).State = System.Data.Entity.EntityState.Modified;
                TorbetoContext.SaveChanges();
            }
        }

        public void DeleteQstDocument(int id)
        {
            // Deletes by key through an attached stub, without loading the row first.
            var document = new Document {Id = id};
            TorbetoContext.Documents.Attach(document);
            TorbetoContext.Documents.Remove(document);
            TorbetoContext.SaveChanges();
        }
    }
}
