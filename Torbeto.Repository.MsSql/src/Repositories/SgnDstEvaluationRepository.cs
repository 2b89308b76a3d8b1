/*
 * Reads and writes SgnDstEvaluations rows through the Entity Framework context given to the
 * constructor, and maps them to view models. The overloads that take parentIds load the whole
 * tree, let DomainHelpers.CollectToggleFilter choose which ids to return, then compute FllNo and
 * Sort from an id-keyed dictionary and order by Sort. The questions variant merges evaluations and
 * SgnDstEvlItems into one tree by negating evaluation ids, so both kinds share one id space. The
 * single-row methods map one row to or from SgnDstEvaluationItemView, and save and delete commit
 * at once with SaveChanges.
 */
using Torbeto.Domain;
using Torbeto.Domain.Documents;
using Torbeto.Domain.SgnDstValuation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class SgnDstEvaluationRepository : Repository<SgnDstEvaluations>, Torbeto.Domain.SgnDstValuation.ISgnDstEvaluationRepository
    {
        #region Constructors
        public SgnDstEvaluationRepository(TorbetoContext context) : base(context) { }
        public TorbetoContext TorbetoContext { get { return this.Context as TorbetoContext; } }
        #endregion

        /// <summary>
        /// Makes two queries: the first loads every evaluation only to feed CollectToggleFilter,
        /// and the second fetches just the rows whose ids landed in toggleFilterIds. parentIds must
        /// not be null, since ToList is called on it.
        /// </summary>
        public List<SgnDstEvaluationView> GetSgnDstEvaluations(int[] parentIds, bool expandAll)
        {
            var list = TorbetoContext.SgnDstEvaluations.ToList<IParent>();

            var toggleFilterIds = new HashSet<int>();
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), list);

            var data = TorbetoContext.SgnDstEvaluations.Where(q => toggleFilterIds.Contains(q.Id.Value)).Select(q => new { Root = q }).ToList();
            // Keyed only by the filtered rows, so GetFlNo and GetSort below see just the rows that
            // passed the toggle filter.
            var dicQuestionary = data.ToDictionary(s => s.Root.Id.Value, s => (IReqursiveNo)s.Root);

            // Output order comes from GetSort, not from the query.
            var ret = data.Select(a =>
            {
                var evl = new SgnDstEvaluationView
                {
                    Id = a.Root.Id,
                    ParentId = a.Root.ParentId,
                    No = a.Root.No,
                    Name = a.Root.Name,
                    Description = a.Root.Description,
                    HdrDescription = a.Root.HdrDescription,
                    RskLvlEstimated = a.Root.RskLvlEstimated,

                    InbRskLevel = (int?)a.Root.InbRskLevel,
                    CntRskLevel = (int?)a.Root.CntRskLevel,
                    InbConclusion = a.Root.InbConclusion,

                    AssertionId = a.Root.AssertionId,
                    DocumentId = a.Root.DocumentId,

                    Group = a.Root.Group,
                    EstimationGroupId = a.Root.EstimationGroup,
                    IsTotalEstimation = a.Root.IsTotalEstimation,

                    FllNo = DomainHelpers.GetFlNo(dicQuestionary[a.Root.Id.Value], dicQuestionary, 0),
                    Sort = DomainHelpers.GetSort(dicQuestionary[a.Root.Id.Value], dicQuestionary, 0)
                };

                return evl;
            }).OrderBy(s => s.Sort).ToList();

            return ret;
        }

        public List<SgnDstEvaluationQuestionView> GetSgnDstEvaluationsQuestions(int[] parentIds, bool expandAll, int? sgnDstEvaluationId)
        {
            // Both sets load untracked, so rewriting Id and ParentId below changes no database
            // row.
            var dms = TorbetoContext.SgnDstEvaluations.AsNoTracking().ToList<IParent>();

            var items = TorbetoContext.SgnDstEvlItems.AsNoTracking().ToList();

            HashSet<int> groupIds = new HashSet<int>();
            foreach (var d in items)
            {
                // An item directly under an evaluation takes that evaluation's negated id as
                // parent, which matches the negated evaluation ids set below; for example,
                // SgnDstEvaluationId 5 gives ParentId -5.
                d.ParentId = d.SgnDstEvaluationId == null ? d.ParentId : -d.SgnDstEvaluationId;
                // groupIds collects every id that some item names as its parent. For example, item
                // 7 with ParentId 3 puts 3 in the set.
                groupIds.Add(d.ParentId.Value);
            }

            foreach (var d in dms)
            {
                // The ids are negated on loaded entities the context does not track. They must
                // be negated before the union and the dictionary so that ids stay unique.
                d.Id = d.Id == null ? null : -d.Id;
                d.ParentId = d.ParentId == null ? null : -d.ParentId;
            }

            var list = dms.Union(items.ToList<IParent>()).ToList();

            var toggleFilterIds = new HashSet<int>();
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), list);
            var data = list.Where(s => toggleFilterIds.Contains(s.Id.Value)).Select(s => (IReqursiveNo)s).ToList();
            // Built from the whole merged list rather than from data, so any node can be looked up
            // whether or not it passed the filter; ToDictionary throws if two nodes share an id.
            var dicQuestionary = list.Cast<IReqursiveNo>().ToDictionary(s => s.Id.Value);
            // Narrows the result to one evaluation and its descendants, looked up by its negated
            // id because evaluations live at negative ids in list; the evaluation itself is added
            // so its own row stays.
            if (sgnDstEvaluationId != null)
            {
                var childNodes = new HashSet<int>();
                DomainHelpers.FillChildNodes(childNodes, -sgnDstEvaluationId.Value, list);
                childNodes.Add(-sgnDstEvaluationId.Value);
                data = data.Where(s => childNodes.Contains(s.Id.Value)).ToList();
            }

            var ret = data.Select(d =>
             {
                 var val = new SgnDstEvaluationQuestionView();
                 val.Id = d.Id;
                 val.ParentId = d.ParentId;
                 val.No = d.No;
                 // Evaluations always become group rows showing Name, and SgnDstEvlId holds the
                 // negated id, not the stored one.
                 if (d is SgnDstEvaluations)
                 {
                     var dm = (SgnDstEvaluations)d;
                     val.Description = dm.Name;
                     val.Group = true;
                     val.InbConclusion = dm.InbConclusion;
                     val.SgnDstEvlId = val.Id;
                 }
                 else if (d is SgnDstEvlItems)
                 {
                     var dm = (SgnDstEvlItems)d;
                     val.Description = dm.Description;
                     // An item is a group if it is flagged or another item names it as parent;
                     // item 3 with child 7 is a group even when Group is false.
                     val.Group = dm.Group || groupIds.Contains(dm.Id.Value);
                     val.Comment = dm.Comment;
                 }
                 val.FllNo = DomainHelpers.GetFlNo(dicQuestionary[d.Id.Value], dicQuestionary, 0);
                 val.Sort = DomainHelpers.GetSort(dicQuestionary[d.Id.Value], dicQuestionary, 0);
                 return val;
             }).OrderBy(s => s.Sort).ToList();

            return ret;
        }

        /// <summary>
        /// Returns only the direct children of parentId, in query order, without FllNo or Sort.
        /// </summary>
        public List<SgnDstEvaluationItemView> GetSgnDstEvaluations(int? parentId)
        {
            var items = TorbetoContext.SgnDstEvaluations.Where(q => q.ParentId == parentId);

            var data = items.ToList();
            var ret = data.Select(a =>
            {
                var evl = new SgnDstEvaluationItemView
                {
                    Id = a.Id,
                    ParentId = a.ParentId,
                    DocumentId = a.DocumentId,
                    No = a.No,
                    Name = a.Name,
                    Description = a.Description,
                    HdrDescription = a.HdrDescription,
                    RskLvlEstimated = a.RskLvlEstimated,

                    AssertionId = a.AssertionId,

                    Group = a.Group,
                    EstimationGroup = a.EstimationGroup,
                    IsTotalEstimation = a.IsTotalEstimation,
                };

                return evl;
            });

            return ret.ToList();
        }

        public SgnDstEvaluationItemView GetSgnDstEvaluation(int id)
        {
            var ret = TorbetoContext.SgnDstEvaluations.Where(qt => qt.Id == id).FirstOrDefault();
            var data = TorbetoContext.SgnDstEvaluations.Where(q => q.Id == id).FirstOrDefault();
            // Loads every evaluation so GetFlNo can look up any row, at the cost of a full table
            // read per call.
            var qq = TorbetoContext.SgnDstEvaluations.Select(q => q);
            var dicQuestionary = qq.ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);

            var evl = new SgnDstEvaluationItemView
            {
                Id = data.Id,
                ParentId = data.ParentId,
                DocumentId = data.DocumentId,
                No = data.No,
                Name = data.Name,
                Description = data.Description,
                HdrDescription = data.HdrDescription,
                RskLvlEstimated = data.RskLvlEstimated,

                AssertionId = data.AssertionId,

                Group = data.Group,
                EstimationGroup = data.EstimationGroup,
                IsTotalEstimation = data.IsTotalEstimation,

                FllNo = DomainHelpers.GetFlNo(dicQuestionary[data.Id.Value], dicQuestionary, 0),
            };

            return evl;
        }

        public void SaveSgnDstEvaluation(SgnDstEvaluationItemView d)
        {
            SgnDstEvaluations evl = null;
            // A non-null Id means update, so Find supplies the entity whose fields are overwritten
            // below; a null Id creates a new entity.
            if (d.Id != null)
            {
                evl = TorbetoContext.SgnDstEvaluations.Find(d.Id);
            }
            else
            {
                evl = new SgnDstEvaluations();
            }

            evl.Id = d.Id;
            evl.ParentId = d.ParentId;
            evl.DocumentId = d.DocumentId;
            evl.No = d.No;
            evl.Name = d.Name;
            evl.Description = d.Description;
            evl.HdrDescription = d.HdrDescription;
            evl.RskLvlEstimated = d.RskLvlEstimated;

            evl.AssertionId = d.AssertionId;
            evl.DocumentId = d.DocumentId;

            evl.Group = d.Group;
            evl.EstimationGroup = d.EstimationGroup;
            evl.IsTotalEstimation = d.IsTotalEstimation;

            // Modified marks every property as changed, so the update writes all copied columns;
            // Added inserts the new row.
            TorbetoContext.Entry(evl).State = evl.Id != null ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
            TorbetoContext.SaveChanges();
        }

        public void DeleteSgnDstEvaluation(int id)
        {
            // Deletes without loading the row: a stub holding only the key is attached and
            // removed, and SaveChanges issues the delete by Id.
            var fct = new SgnDstEvaluations() { Id = id };
            TorbetoContext.SgnDstEvaluations.Attach(fct);
            TorbetoContext.SgnDstEvaluations.Remove(fct);
            TorbetoContext.SaveChanges();
        }
    }
}
