/*
 * Reads and writes the questions of a questionnaire document through the Entity Framework context
 * held by the base repository. The two calculation methods load every question of one document by
 * joining Questionary with QuestionTree. They group the questions into a lookup of children keyed
 * by parent id, let each loaded item compute its value from that lookup, and return the items
 * keyed by id. The read methods map entities to view objects, using DomainHelpers for visibility
 * filtering, full numbering and sort keys. The save and delete methods each apply one change and
 * commit it at once with SaveChanges.
 */
using Torbeto.Domain;
using Torbeto.Domain.Assertions;
using Torbeto.Domain.Documents;
using Torbeto.Domain.Questionaries;
using System.Collections.Generic;
using System.Linq;

namespace Torbeto.Repository.MsSql.Repositories
{
  public  class QstQuestionRepository : Repository<QstQuestionView>, IQstQuestionRepository
    {
        public QstQuestionRepository(TorbetoContext context)
           : base(context)
        {
        }

        /// <summary>
        /// Casts the base Context with "as", so it is null when the context is not a
        /// TorbetoContext; every query below goes through it.
        /// </summary>
        public TorbetoContext TorbetoContext
        {
            get { return Context as TorbetoContext; }
        }



        // Summary:
        //     Вычисление пустых оценок <paramref name="documentId"/> исходя из непустых оценок
        //     под-вопросов
        public Dictionary<int, QstEstimation> CalculateEstimations(int documentId)
        {

            // The join on QuestionTree keeps only questions whose tree row has the given
            // DocumentId. Estimation is copied only where Group is false, so group rows start
            // empty and get their value from their children.
            var result = from s in TorbetoContext.Questionary
                         join qt in TorbetoContext.QuestionTree on s.Id equals qt.Id
                         where qt.DocumentId == documentId
                         select new QstEstimation()
                         {
                             // Id is nullable on the entity; .Value throws for a row without an
                             // Id.
                             Id = s.Id.Value,
                             ParentId = s.ParentId,
                             Group = s.Group,
                             Estimation = (s.Group == false ? s.Estimation : null)
                         };

            var questions = result.ToList();

            // Children grouped by parent id. Root questions appear only as keys, and a leaf has no
            // key. For example, rows 1 (no parent), 2 and 3 (parent 1) give {1: [2, 3]}.
            var dicQuestionary = questions.Where(s => s.ParentId.HasValue).GroupBy(s => s.ParentId.Value).ToDictionary(s => s.Key, s => s.ToList());

            foreach (var question in questions)
            {
                // The result goes to ClcEstimation, and the loaded Estimation stays as it was.
                question.ClcEstimation = question.SumChild(dicQuestionary);
            }

            // ToDictionary needs unique ids and throws ArgumentException if the join yields the
            // same id twice.
            var toSaveEstimation = questions.ToDictionary(s => s.Id);

            return toSaveEstimation;
        }

        public Dictionary<int, TotalUnitedImpact> CalculateUnitedImpact(int documentId)
        {

            // Same load as CalculateEstimations, but it carries the risk fields used by
            // CalculateTotal.
            var result = from s in TorbetoContext.Questionary
                         join qt in TorbetoContext.QuestionTree on s.Id equals qt.Id
                         where qt.DocumentId == documentId
                         select new TotalUnitedImpact()
                         {
                             Id = s.Id.Value,
                             ParentId = s.ParentId,
                             Group = s.Group,
                             RskIsFctEstimated = s.RskIsFctEstimated,
                             RskProbability = s.RskProbability,
                             RskInfluence = s.RskInfluence

                         };

            var questions = result.ToList();

            var dicQuestionary = questions.Where(s => s.ParentId.HasValue).GroupBy(s => s.ParentId.Value).ToDictionary(s => s.Key, s => s.ToList());

            foreach (var question in questions)
            {
                // CalculateTotal returns nothing and updates each item in place before the items
                // are keyed below.
                question.CalculateTotal(dicQuestionary);
            }

            var toSaveEstimation = questions.ToDictionary(s => s.Id);

            return toSaveEstimation;
        }
        /// <summary>
        /// Questions of one document visible for the given expanded parent ids, numbered and
        /// sorted by their place in the tree; the assertion of a risk question is shown by its
        /// description.
        /// </summary>
        public List<QstQuestionView> GetQstQuestions(int documentId, int[] parentIds, bool expandAll)
        {
            // The entities are loaded into memory so the helpers below can walk the tree without
            // further queries.
            var list = (from s in TorbetoContext.Questionary
                        join qt in TorbetoContext.QuestionTree on s.Id equals qt.Id
                        where qt.DocumentId == documentId
                        select s).ToList();

            var toggleFilterIds = new HashSet<int>();
            // Fills toggleFilterIds with the ids to show, based on expandAll and the expanded
            // parentIds. parentIds must not be null, because ToList is called on it.
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), list);

            // Id lookup cast to IReqursiveNo, which GetFlNo and GetSort use to reach a question's
            // relatives.
            var dicQuestionary = list.ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);
            // Loads every assertion, not only those of this document, and maps each id to its
            // description.
            var assertions = TorbetoContext.Assertions.ToList().ToDictionary(s => s.Id.Value, s => s.Description);

            // An assertion id with no matching assertion yields a null description. Ordering
            // happens after projection, by the computed Sort key.
            return list.Where(s => toggleFilterIds.Contains(s.Id.Value)).Select(a => new QstQuestionView
            {
                Id = a.Id,
                ParentId = a.ParentId,
                DocumentId = documentId,
                No = a.No,
                Question = a.Question,
                MtdReference = a.MtdReference,
                Group = a.Group,
                Answer = a.Answer,
                Comment = a.Comment,
                Memorandum = a.Memorandum,
                Estimation = a.Estimation,
                RskIsFctEstimated = a.RskIsFctEstimated,
                RskAssertionDescr = a.RskAssertionId.HasValue && assertions.ContainsKey(a.RskAssertionId.Value) ? assertions[a.RskAssertionId.Value] : null,
                RskIsSpread = a.RskIsSpread,
                RskProbability = (int?)a.RskProbability,
                RskInfluence = (int?)a.RskInfluence,
                RelatedDocumentId = a.RelatedDocumentId,
                FllNo = DomainHelpers.GetFlNo(dicQuestionary[a.Id.Value], dicQuestionary, 0),
                Sort = DomainHelpers.GetSort(dicQuestionary[a.Id.Value], dicQuestionary, 0)
            }).OrderBy(s => s.Sort).ToList();
        }

        public List<QstQuestionItemView> GetQstQuestions(int? documentId, int? parentId)
        {
            // Filters on the question's own DocumentId, not on QuestionTree. SaveQstQuestion
            // stores DocumentId only on root questions, so children saved there have a null
            // DocumentId.
            var queryable = TorbetoContext.Questionary.Where(qt => qt.DocumentId == documentId && qt.ParentId == parentId);

            // Materialized first, then mapped in memory.
            return queryable.ToList().Select(a =>
            {
                var q = new QstQuestionItemView();
                var dmRisk = a;

                q.Id = dmRisk.Id;
                q.ParentId = dmRisk.ParentId;
                q.DocumentId = dmRisk.DocumentId;
                q.No = dmRisk.No;
                q.Question = dmRisk.Question;
                q.MtdReference = dmRisk.MtdReference;
                q.Group = dmRisk.Group;
                q.Answer = dmRisk.Answer;
                q.Estimation = dmRisk.Estimation;
                q.Memorandum = dmRisk.Memorandum;
                q.RskIsFctEstimated = dmRisk.RskIsFctEstimated;
                q.RskIsSpread = dmRisk.RskIsSpread;
                q.RskProbability = (int?)dmRisk.RskProbability;
                q.RskInfluence = (int?)dmRisk.RskInfluence;
                q.RelatedDocumentId = dmRisk.RelatedDocumentId;
                return q;
            }).ToList();

        }

        public QstQuestionItemView GetQstQuestion(int id)
        {
            // QuestionTree supplies the document of the question. If no row matches id,
            // documentQuestion is null and reading its DocumentId below throws.
            var documentQuestion = TorbetoContext.QuestionTree.Where(qt => qt.Id == id).FirstOrDefault();

            var question = TorbetoContext.Questionary.Where(q => q.Id == id).FirstOrDefault();

            // All questions of the document are loaded so GetFlNo can follow the ancestors of this
            // question.
            var dicQuestionary = (from s in this.TorbetoContext.Questionary
                                  join qt in this.TorbetoContext.QuestionTree on s.Id equals qt.Id
                                  where qt.DocumentId == documentQuestion.DocumentId
                                  select s).ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);

            return new QstQuestionItemView
            {
                Id = question.Id,
                ParentId = question.ParentId,
                DocumentId = documentQuestion.DocumentId,
                No = question.No,
                Question = question.Question,
                MtdReference = question.MtdReference,
                Group =question.Group,
                Answer = question.Answer,
                Estimation = question.Estimation,
                Memorandum = question.Memorandum,
                FllNo = DomainHelpers.GetFlNo(dicQuestionary[question.Id.Value], dicQuestionary, 0),
                RelatedDocumentId = question.RelatedDocumentId
            };
        }



        public void SaveQstQuestion(QstQuestionItemView d)
        {
            Domain.Questionaries.Questionaries question = null;
            // A non-null Id means update: Find returns the tracked or stored entity. A null Id
            // creates a new entity. If Find returns null, the assignments below throw.
            if (d.Id != null)
            {
                question = TorbetoContext.Questionary.Find(d.Id);
            }
            else
            {
                question =new Domain.Questionaries.Questionaries();

            }

            question.Id = d.Id;
            question.ParentId = d.ParentId;
            // Only a root question keeps the document id. A child is tied to its document through
            // ParentId and gets null.
            question.DocumentId = d.ParentId != null ? null : d.DocumentId;
            question.No = d.No;
            question.Question = d.Question;
            question.MtdReference = d.MtdReference;
            question.Group = d.Group;
            question.Memorandum = d.Memorandum;
            question.RskAssertionId = d.RskAssertionId;
            // Answer, Estimation, Comment and the risk probability, influence and flags are not
            // copied. An update keeps their stored values, and a new row gets defaults.
            question.RelatedDocumentId = d.RelatedDocumentId;

            // The state follows the Id: a set Id marks an update, and a null Id marks an insert.
            TorbetoContext.Entry(question).State = question.Id != null ?
                 System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;

            TorbetoContext.SaveChanges();
        }

        public void DeleteQstQuestion(int id)
        {

            // A stub with only the Id is attached and removed, so the row is deleted without being
            // loaded. In Entity Framework, Attach throws if an entity with this key is already
            // tracked. SaveChanges fails if no row with this id exists.
            var cmMasterAgreement = new Domain.Questionaries.Questionaries { Id = id };
            TorbetoContext.Questionary.Attach(cmMasterAgreement);
            TorbetoContext.Questionary.Remove(cmMasterAgreement);
            TorbetoContext.SaveChanges();
        }
    }
}
