/*
 * Loads every row of SgnDstEvaluations into an in-memory tree of evaluations. The tree is linked
 * by ParentId, and each node gets a dotted outline number and a depth-first order. FindAll is the
 * core path: rows become objects through Create, which also resolves the two risk levels through
 * the injected risk repository. The objects are then attached to their parents, and the root set
 * is numbered recursively. Find and FindChilds each rebuild the whole tree through FindAll and
 * then pick out one node, or one node plus its subtree.
 */
using Torbeto.Domain;
using LantaVio;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Torbeto.Repository.MsSql
{
    public class SgnDstEvaluationRepository : ISgnDstEvaluationRepository
    {

        /// <summary>
        /// Used only in Create, to turn the stored risk level ids into risk objects, one lookup per
        /// non-negative id.
        /// </summary>
        IRiskRepository _RiskRepository;



        public SgnDstEvaluationRepository(IRiskRepository riskRepository)
        {
            _RiskRepository = riskRepository;
        }

        /// <summary>
        /// Throws if no evaluation has this id, because First is used rather than FirstOrDefault.
        /// </summary>
        public SgnDstEvaluation Find(int id)
        {
            return FindAll().Where(s => s.Id == id).First();
        }

        /// <summary>
        /// Returns the flat list in row order, with every evaluation's Childs, Number and Order
        /// already filled in; if the query yields no table, an empty list comes back.
        /// </summary>
        public List<SgnDstEvaluation> FindAll()
        {
            List<SgnDstEvaluation> sgnDstEvaluations = new List<SgnDstEvaluation>();

            DataTable dt = DbServer.Main.GetDataTable(SQLFindAll());
            if (dt == null)                
                return sgnDstEvaluations;
            DataRowCollection dr = dt.Rows;
            // Index by Id so the second pass can find a parent in constant time; a repeated Id
            // keeps the later row.
            Dictionary<int, SgnDstEvaluation> evaluations = new Dictionary<int, SgnDstEvaluation>();
            for (int x = 0; x < dr.Count; x++)
            {
                SgnDstEvaluation sgnDstEvaluation = Create(dr[x]);
                sgnDstEvaluations.Add(sgnDstEvaluation);
                evaluations[sgnDstEvaluation.Id] = sgnDstEvaluation;
            }
            List<SgnDstEvaluation> parents = new List<SgnDstEvaluation>(); 

            // Linking runs only after all rows are indexed, so a child may come before its parent
            // in the result set; a ParentId with no matching Id makes the dictionary indexer
            // throw.
            for(int x = 0; x < sgnDstEvaluations.Count; x++)
            {
                SgnDstEvaluation ev = sgnDstEvaluations[x];
                if (ev.ParentId != null)
                    evaluations[ev.ParentId.Value].Childs.Add(ev);
                else
                    parents.Add(ev);
            }

            CalculateOrderAndNumber(parents);
            return sgnDstEvaluations;
    }

        /// <summary>
        /// Numbers roots by No; for example, roots with No 2 and 1 get Numbers ending in "1" and
        /// "2", and each root's Order is one past the last Order used by the previous root's
        /// subtree.
        /// </summary>
        private void CalculateOrderAndNumber(List<SgnDstEvaluation> evaluations)
        {
            int order = 0;
            foreach (SgnDstEvaluation evaluation in evaluations.OrderBy(s => s.No))
            {
                evaluation.Number = evaluation.Number + evaluation.No;
                evaluation.Order = order + 1;
                order = CalculateOrderAndNumber(evaluation.Childs, evaluation.Number, evaluation.Order);
            }

        }
        /// <summary>
        /// Returns the highest Order given within this subtree, or the incoming order when there
        /// are no children, so the caller can continue counting from there.
        /// </summary>
        private int CalculateOrderAndNumber(List<SgnDstEvaluation> evaluations, string number, int order)
        {
            int lastOrder = order;
            int maxOrder = 0;

            foreach (SgnDstEvaluation evaluation in evaluations.OrderBy(s => s.No))
            {
                // A child with No 2 under parent Number "1" gets "1.2" appended to its own current
                // Number.
                evaluation.Number = evaluation.Number + number + "." + evaluation.No;
                evaluation.Order = lastOrder + 1;
                // Passing the child's own Order makes its descendants follow it directly, giving a
                // pre-order sequence: parent 1, child 2, grandchild 3, next child 4.
                lastOrder = CalculateOrderAndNumber(evaluation.Childs, evaluation.Number, evaluation.Order);                
            }
            int result = System.Math.Max(maxOrder, lastOrder);
            return result;
        }

        /// <summary>
        /// Builds one evaluation from a row; Childs, Number and Order are not set here and are
        /// filled in later by FindAll.
        /// </summary>
        private SgnDstEvaluation Create(DataRow row)
        {
            SgnDstEvaluation en = new SgnDstEvaluation() { Id = row["Id"].ToInt().Value,
                                                           ParentId = row["ParentId"].ToInt(),
                                                           No = row["No"].ToInt().Value,
                                                           Name = row["Name"].ToString(),
                                                           IsGroup = row["Group"].ToBool().Value,
                                                           HdrDescription = row["HdrDescription"].ToString(),
                                                           Description = row["Description"].ToString(),
                                                           RskLvlEstimated = row["RskLvlEstimated"].ToBool().Value,
                                                           InbComment = row["InbComment"].ToString(),
                                                           InbConclusion = row["InbConclusion"].ToString(),
                                                           CntComment = row["CntComment"].ToString(),
                                                           CntConclusion = row["CntConclusion"].ToString()
                                                           
            };
            int? intId = row["InbRskLevel"].ToInt();

            int? cntId = row["CntRskLevel"].ToInt();
            // A missing or negative stored id leaves the risk level unset instead of calling the
            // risk repository.
            if (intId != null && intId >= 0)
                en.InbRskLevel = _RiskRepository.Find(intId.Value);

            if (cntId != null && cntId >= 0)
                en.CntRskLevel = _RiskRepository.Find(cntId.Value);

            return en;
           
        }

        private string SQLFindAll()
        {
            return @"
                    select Id, ParentId, No, Name, [Group], HdrDescription, Description, RskLvlEstimated, CntComment,
	                CntConclusion, InbComment, InbConclusion, CntRskLevel, InbRskLevel, CntRskLevel, InbRskLevel
                    from SgnDstEvaluations
                ";    
        }

        /// <summary>
        /// Returns the parent first and then all of its descendants depth-first; an unknown
        /// parentId gives an empty list instead of throwing.
        /// </summary>
        public List<SgnDstEvaluation> FindChilds(int parentId)
        {
            List<SgnDstEvaluation> result = new List<SgnDstEvaluation>();

            SgnDstEvaluation evaluation = FindAll().Where(s => s.Id == parentId).FirstOrDefault();
            if (evaluation != null)
            {
                result.Add(evaluation);
                AddChilds(evaluation, result);
            }
            return result;
        }

        /// <summary>
        /// Appends descendants in pre-order, walking the Childs links built by FindAll.
        /// </summary>
        public void AddChilds(SgnDstEvaluation parent, List<SgnDstEvaluation> result)
        {
            foreach(SgnDstEvaluation evaluation in parent.Childs)
            {
                result.Add(evaluation);
                AddChilds(evaluation, result);
            }
        }
    }
    }
