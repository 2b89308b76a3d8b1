/*
 * Reads and writes BlnProfit rows through Entity Framework and builds view models from them. The
 * tree listing loads the whole table into memory and relies on DomainHelpers to pick the visible
 * nodes and to compute each node's full number and sort key. The single-item read and the save map
 * between the entity and BlnProfitItemView field by field. GetBlnProfitAmounts totals balances and
 * corrections per account in memory, then sums them for each BlnProfit the accounts point to.
 * Every query goes through the TorbetoContext view of the base repository's context, and both
 * write methods call SaveChanges before returning.
 */
using Torbeto.Domain;
using Torbeto.Domain.Accounts;
using Torbeto.Domain.BlnProfit;
using Torbeto.Domain.Documents;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Account = Torbeto.Domain.Accounts.Account;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class BlnProfitRepository : Repository<Torbeto.Domain.BlnProfit.BlnProfit>, Torbeto.Domain.BlnProfit.IBlnProfitRepository
    {
        public BlnProfitRepository(TorbetoContext context) : base(context)
        {
        }

        /// <summary>
        /// The base Context cast with "as", so this is null if the context passed to the base is
        /// not a TorbetoContext.
        /// </summary>
        public TorbetoContext TorbetoContext
        {
            get { return Context as TorbetoContext; }
        }

        /// <summary>
        /// Builds the tree listing: only rows selected by the toggle filter are returned, but
        /// numbering, grouping and sorting are computed against the whole table.
        /// </summary>
        public List<BlnProfitView> GetBlnProfits(int[] parentIds, bool expandAll)
        {
            // Tutaj będziemy wywoływać funkcje z helpera
            // Pobieramy z bazy dane do listy
            List<IParent> blnProfits = TorbetoContext.BlnProfits.ToList<IParent>();
            // Wywołujemy odpowiednią metodę 
            HashSet<int> toggleFilterIds = new HashSet<int>();
            // Fills toggleFilterIds from the requested parent ids, the expandAll flag and the full
            // row list; that set alone decides which rows reach the result.
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList<int>(), blnProfits);

            // dalej pobieramy rozszerzoną listę z root
            var queryable = TorbetoContext.BlnProfits.Select(q => new { Root = q });

            // dobranie kategori nadrzednych
            HashSet<int> hsGroup = new HashSet<int>(queryable.Where(s => s.Root.ParentId.HasValue).Select(s => s.Root.ParentId.Value).Distinct<int>());
            // wykonanie selecta
            var result = queryable.Where(q => toggleFilterIds.Contains(q.Root.Id.Value)).ToList();
            // wyliczenie funkcji rekurencyjnej
            Dictionary<int, IReqursiveNo> dicQuestionary = queryable.ToDictionary(s => s.Root.Id.Value, s => (IReqursiveNo)s.Root);
            // Both dictionaries cover every row, not only the visible ones, so the helpers can
            // look up any other row by Id; each ToDictionary runs the query again, and a row
            // without an Id would throw on Id.Value.
            Dictionary<int, IReqursiveSortType> dicQuestionarySortType = queryable.ToDictionary(s => s.Root.Id.Value, s => (IReqursiveSortType)s.Root);


            // Deferred mapping that runs at the ToList below; Group is true when some row names
            // this one as its parent, e.g. if row 12 has ParentId 7 then row 7 gets Group = true.
            IEnumerable<BlnProfitView> templist = result.Select(a =>
            {
                Torbeto.Domain.BlnProfit.BlnProfit s = a.Root;
                return new BlnProfitView()
                {
                    Id = s.Id,
                    ParentId = s.ParentId,
                    No = s.No,
                    Code = s.Code,
                    Name = s.Name,
                    TypeId = s.Type,
                    CodeTypeId = s.CodeType ? 1 : 0,
                    SortTypeId = s.SortType ? 1 : 0,
                    Debit = s.Debit,
                    Accumulative = s.Accumulative,
                    AdtPrgSmrGroup = s.AdtPrgSmrGroup,
                    SgnLvlGroupId = s.SgnLvlGroupId,
                    FllNo = DomainHelpers.GetFlNo(dicQuestionary[s.Id.Value], dicQuestionary),
                    Group = hsGroup.Contains(s.Id.Value),
                    Sort = DomainHelpers.GetSort(dicQuestionarySortType[s.Id.Value], dicQuestionarySortType)
                };
            });
            // sortowanie i zwrócenie rezultatu
            List<BlnProfitView> sequence = templist.OrderBy<BlnProfitView, int>(s => s.TypeId).ThenBy<BlnProfitView, string>(s => s.Sort).ToList();
            // Rows are ordered by TypeId first, then by the helper's Sort string with the default
            // string comparer, so nodes of different types never interleave.
            return sequence;
        }

        /// <summary>
        /// Returns the rows directly under parentId that have the given type, without FllNo, Group
        /// or Sort.
        /// </summary>
        public List<BlnProfitItemView> GetBlnProfits(int? parentId, int typeId)
        {
            IQueryable<Torbeto.Domain.BlnProfit.BlnProfit> blnProfits = TorbetoContext.BlnProfits.Where<Domain.BlnProfit.BlnProfit>(q => q.ParentId == parentId && q.Type == typeId);
            // ToList runs the query first, so the bool-to-1/0 mapping below happens in memory
            // rather than being translated to SQL.
            IEnumerable<BlnProfitItemView> viewableModels = blnProfits.ToList<Torbeto.Domain.BlnProfit.BlnProfit>().Select<Torbeto.Domain.BlnProfit.BlnProfit, BlnProfitItemView>((Torbeto.Domain.BlnProfit.BlnProfit a) =>
            {
                Torbeto.Domain.BlnProfit.BlnProfit s = a;
                return new BlnProfitItemView()
                {
                    Id = s.Id,
                    ParentId = s.ParentId,
                    No = s.No,
                    Code = s.Code,
                    Name = s.Name,
                    TypeId = s.Type,
                    CodeTypeId = s.CodeType ? 1 : 0,
                    SortTypeId = s.SortType ? 1 : 0,
                    Debit = s.Debit,
                    Accumulative = s.Accumulative,
                    AdtPrgSmrGroup = s.AdtPrgSmrGroup,
                    SgnLvlGroupId = s.SgnLvlGroupId
                };
            });
            List<BlnProfitItemView> result = viewableModels.ToList<BlnProfitItemView>();
            return result;
        }

        /// <summary>
        /// Per-account accumulator used only inside GetBlnProfitAmounts, keyed in a dictionary by
        /// AccountId.
        /// </summary>
        private class AccountAmount
        {
            public int AccountId { get; set; }
            /// <summary>
            /// Opening balance plus closing corrections plus monthly debits and credits, with
            /// credits entering negated.
            /// </summary>
            public DebitCredit AmountBefore { get; set; }
            /// <summary>
            /// Net analytic corrections: added on the account itself and subtracted on its counter
            /// account.
            /// </summary>
            public DebitCredit AmountCorections { get; set; }
        }

        /// <summary>
        /// Produces one total per BlnProfit that at least one account points to; BlnProfits with no
        /// accounts are absent from the result.
        /// </summary>
        public List<BlnProfitAmount> GetBlnProfitAmounts()
        {
            List<BlnProfitAmount> result = new List<BlnProfitAmount>();

            // All three tables are loaded whole, and the summing below is done in memory.
            List<Account> accounts = TorbetoContext.Account.ToList();
            List<AccMonthTrnDC> accMonthTrnDCs = TorbetoContext.AccMonthTrnDC.ToList();
            List<AccAnlData> accAnlDatas = TorbetoContext.AccAnlData.ToList();

            Dictionary<int, AccountAmount> dicAccountAmounts = new Dictionary<int, AccountAmount>();

            // Every loaded account gets an accumulator here, even one whose amounts are all zero.
            foreach (Account ac in accounts)
            {
                // INT
                AccountAmount accountAmount = null;
                if (dicAccountAmounts.ContainsKey(ac.Id.Value))
                {
                    accountAmount = dicAccountAmounts[ac.Id.Value];
                }
                else
                {
                    accountAmount = dicAccountAmounts[ac.Id.Value] = new AccountAmount() { AccountId = ac.Id.Value };
                }

                accountAmount.AmountBefore += DomainHelpers.ToDC(ac.IntBalance);
                accountAmount.AmountBefore += DomainHelpers.ToDC(ac.ClnCorrectionD, true);
                // Credit corrections are converted with the false flag and multiplied by -1, so
                // they reduce AmountBefore while debit corrections increase it.
                accountAmount.AmountBefore += DomainHelpers.ToDC(ac.ClnCorrectionC, false) * -1M;
            }

            // Monthly turnover may create accumulators for account ids absent from the accounts
            // list; those are kept but only count if the account is linked below.
            foreach (AccMonthTrnDC ac in accMonthTrnDCs)
            {
                AccountAmount accountAmount = null;
                if (dicAccountAmounts.ContainsKey(ac.AccountId))
                {
                    accountAmount = dicAccountAmounts[ac.AccountId];
                }
                else
                {
                    accountAmount = dicAccountAmounts[ac.AccountId] = new AccountAmount() { AccountId = ac.AccountId };
                }

                accountAmount.AmountBefore += DomainHelpers.ToDC(ac.Debit, true);
                // As with corrections, a credit is subtracted: a month with debit 100 and credit
                // 30 adds ToDC(100, true) and ToDC(30, false) * -1.
                accountAmount.AmountBefore += DomainHelpers.ToDC(ac.Credit, false) * -1M;
            }

            foreach (AccAnlData ac in accAnlDatas)
            {
                AccountAmount accountAmount = null;
                if (dicAccountAmounts.ContainsKey(ac.AccountId))
                {
                    accountAmount = dicAccountAmounts[ac.AccountId];
                }
                else
                {
                    accountAmount = dicAccountAmounts[ac.AccountId] = new AccountAmount() { AccountId = ac.AccountId };
                }

                // The correction amount is added to the account the record belongs to.
                accountAmount.AmountCorections += DomainHelpers.ToDC(ac.CrcAmount);
            }

            foreach (AccAnlData ac in accAnlDatas.Where(s => s.CrcCrsAccountId.HasValue))
            {
                AccountAmount accountAmount = null;
                if (dicAccountAmounts.ContainsKey(ac.CrcCrsAccountId.Value))
                {
                    accountAmount = dicAccountAmounts[ac.CrcCrsAccountId.Value];
                }
                else
                {
                    accountAmount = dicAccountAmounts[ac.CrcCrsAccountId.Value] = new AccountAmount() { AccountId = ac.CrcCrsAccountId.Value };
                }

                // The same amount, negated, goes to the counter account, so a correction of 50
                // from account 5 to account 7 gives +50 on 5 and -50 on 7 after conversion.
                accountAmount.AmountCorections += DomainHelpers.ToDC(ac.CrcAmount) * -1M;
            }
            // This is a separate database query, so the account list it returns may differ from
            // the one loaded above.
            var blnProfitIds = TorbetoContext.Account.Where(s => s.BlnProfitId != null)
                .Select(x => new
                {
                    BlnProfitId = x.BlnProfitId.Value,
                    AccountId = x.Id.Value
                }).ToList();

            foreach (var blnProfitIdsGroup in blnProfitIds.GroupBy(s => s.BlnProfitId))
            {
                BlnProfitAmount blnProfitAmount = new BlnProfitAmount() { BlnProfitId = blnProfitIdsGroup.Key };

                // Accounts without an accumulator are skipped instead of failing on the dictionary
                // lookup.
                foreach (var v in blnProfitIdsGroup.Where(s => dicAccountAmounts.ContainsKey(s.AccountId)))
                {
                    AccountAmount ac = dicAccountAmounts[v.AccountId];

                    blnProfitAmount.AmountBefore += ac.AmountBefore;
                    blnProfitAmount.AmountCorections += ac.AmountCorections;
                }

                // A BlnProfit whose linked accounts all lack accumulators is still added, with its
                // amounts left at their defaults.
                result.Add(blnProfitAmount);
            }

            return result;
        }

        /// <summary>
        /// For each BlnProfit, takes the smallest AdtFieldId among its non-accumulative accounts
        /// that have one, and attaches that field's document id.
        /// </summary>
        public List<BlnProfitDetailCheckDocument> GetBlnProfitDetailCheckDocument()
        {
            // z rachunki mamy wziac wszystkie pozycje
            List<BlnProfitDetailCheckDocument> result = TorbetoContext.Account.Where(s => s.BlnProfitId != null && s.AdtFieldId != null && s.Accumulative == false)
                .GroupBy(s => s.BlnProfitId.Value).Select(s => new BlnProfitDetailCheckDocument()
                {
                    BlnProfitId = s.Key,
                    AdtFieldId = s.Min(e => e.AdtFieldId.Value)
                }).ToList();

            // do tego doliczamy dokument
            List<int> AdtFieldIds = result.Select(s => s.AdtFieldId).ToList();

            // Only fields that have a document are loaded, keyed by field id; the Contains on a
            // local list becomes an IN filter in the query.
            var adtFields = TorbetoContext.AdtFields.Where(s => s.AcnTrnDocumentId != null && AdtFieldIds.Contains(s.Id.Value))
                .Select(s => new
                {
                    AdtFieldId = s.Id.Value,
                    AcnTrnDocumentId = s.AcnTrnDocumentId.Value
                }).ToDictionary(s => s.AdtFieldId);

            foreach (BlnProfitDetailCheckDocument item in result)
            {
                // A field with no document, or one not found, leaves DocumentId null.
                item.DocumentId = !adtFields.ContainsKey(item.AdtFieldId) ? (int?)null : (int?)adtFields[item.AdtFieldId].AcnTrnDocumentId;
            }

            return result;
        }

        /// <summary>
        /// The row with this id must exist, because it is used directly when the view is built.
        /// </summary>
        public BlnProfitItemView GetBlnProfit(int id)
        {
            var blnProfitRoot = TorbetoContext.BlnProfits.Where(qt => qt.Id == id).FirstOrDefault();
            var blnProfit = TorbetoContext.BlnProfits.Where(q => q.Id == id).FirstOrDefault();

            IQueryable<Torbeto.Domain.BlnProfit.BlnProfit> list = TorbetoContext.BlnProfits.Select(q => q);
            // The whole table is loaded so GetFlNo can look up other rows; Group and Sort are not
            // set on this view.
            var dic = list.ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);

            BlnProfitItemView result = new BlnProfitItemView()
            {
                Id = blnProfit.Id,
                ParentId = blnProfit.ParentId,
                No = blnProfit.No,
                Code = blnProfit.Code,
                Name = blnProfit.Name,
                TypeId = blnProfit.Type,
                CodeTypeId = blnProfit.CodeType ? 1 : 0,
                SortTypeId = blnProfit.SortType ? 1 : 0,
                Debit = blnProfit.Debit,
                Accumulative = blnProfit.Accumulative,
                AdtPrgSmrGroup = blnProfit.AdtPrgSmrGroup,
                SgnLvlGroupId = blnProfit.SgnLvlGroupId,
                FllNo = DomainHelpers.GetFlNo(dic[blnProfit.Id.Value], dic)
            };

            return result;
        }

        /// <summary>
        /// Updates the row when d.Id is set and inserts a new one otherwise, saving at once.
        /// </summary>
        public void SaveBlnProfit(BlnProfitItemView d)
        {
            Torbeto.Domain.BlnProfit.BlnProfit s = null;
            if (d.Id.HasValue)
            {
                // Find checks the entities the context is already tracking before it queries the
                // database.
                s = TorbetoContext.BlnProfits.Find(d.Id);
            }
            else
            {
                s = new Torbeto.Domain.BlnProfit.BlnProfit();
            }

            // Id is copied from the view, so the Modified/Added choice below follows
            // d.Id.HasValue.
            s.Id = d.Id;
            s.ParentId = d.ParentId;
            s.No = d.No;
            s.Code = d.Code;
            s.Name = d.Name;
            s.Type = d.TypeId;
            s.CodeType = (d.CodeTypeId == 1);
            s.SortType = (d.SortTypeId == 1);
            s.Debit = d.Debit;
            s.Accumulative = d.Accumulative;
            s.AdtPrgSmrGroup = d.AdtPrgSmrGroup;
            s.SgnLvlGroupId = d.SgnLvlGroupId;

            TorbetoContext.Entry(s).State = s.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
            TorbetoContext.SaveChanges();
        }

        /// <summary>
        /// Deletes by key without loading the row first; EF's Attach fails if the context already
        /// tracks an entity with this key.
        /// </summary>
        public void DeleteBlnProfit(int id)
        {
            // A stub with only Id set is enough, since the delete statement needs only the key.
            Torbeto.Domain.BlnProfit.BlnProfit user = new Torbeto.Domain.BlnProfit.BlnProfit() { Id = id };
            TorbetoContext.BlnProfits.Attach(user);
            TorbetoContext.BlnProfits.Remove(user);
            TorbetoContext.SaveChanges();
        }
    }
}
