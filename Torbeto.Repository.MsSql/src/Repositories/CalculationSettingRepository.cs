/*
 * Reads and writes the calculation settings held on the first row of the context's Authors set.
 * GetSettings projects that row's fields into a new CalculationSetting, and SaveCalculationSetting
 * copies a CalculationSetting's fields back onto the same row. Both methods take whichever row
 * FirstOrDefault yields, and neither adds a row when the set is empty. Saving only marks the
 * entity as Modified, so the shared context's SaveChanges, called through UnitOfWork.Complete,
 * must run afterwards to write anything.
 */
using Torbeto.Domain.FileSettings;
using Newtonsoft.Json;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using log4net;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class CalculationSettingRepository : Repository<FileSettings>, ICalculationSettingRepository
    {
        public CalculationSettingRepository(TorbetoContext context) : base(context)
        {
        }
        /// <summary>
        /// The 'as' cast yields null if the base Context is not a TorbetoContext, and every query
        /// below would then throw.
        /// </summary>
        public TorbetoContext TorbetoContext => Context as TorbetoContext;
        /// <summary>
        /// GetCurrentMethod here is the static initializer, so DeclaringType is this class and the
        /// logger is named after it.
        /// </summary>
        protected static readonly ILog _Log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);

        public CalculationSetting GetSettings()
        {
            // The Select runs as SQL, and only the listed columns are fetched into a new,
            // untracked CalculationSetting.
            var q = TorbetoContext.Authors.Select(c => new CalculationSetting()
            {
                Id = c.Id,
                SrcUserId = c.SrcUserId,
                SrcImpDtTime = c.SrcImpDtTime,
                SrcExpDtTime = c.SrcExpDtTime,
                SgnLvlIntPrmErrRate = c.SgnLvlIntPrmErrRate,
                SgnLvlIntMinPrmErrRate = c.SgnLvlIntMinPrmErrRate,
                SgnLvlFnlPrmErrRate = c.SgnLvlFnlPrmErrRate,
                SgnLvlFnlMinPrmErrRate = c.SgnLvlFnlMinPrmErrRate,

                SlsIncBlnProfitId = c.SlsIncBlnProfitId,
                SlsCstBlnProfitId = c.SlsCstBlnProfitId,
                SlsExpBlnProfitId = c.SlsExpBlnProfitId,
                AdmExpBlnProfitId = c.AdmExpBlnProfitId,
                OthActBlnProfitId = c.OthActBlnProfitId,
                FnsInvActBlnProfitId = c.FnsInvActBlnProfitId,
                SclScrPblAccountId = c.SclScrPblAccountId,
                SclScrIntBalance = c.SclScrIntBalance,
                SclScrEndBalance = c.SclScrEndBalance,
            });
            // Returns null when Authors has no rows.
            return q.FirstOrDefault();
        }

        /// <summary>
        /// Copies every settings field except Id, so the target row keeps its own key.
        /// </summary>
        private void SetProperties(FileSettings to, CalculationSetting from)
        {
            to.SrcUserId = from.SrcUserId;
            to.SrcImpDtTime = from.SrcImpDtTime;
            to.SrcExpDtTime = from.SrcExpDtTime;
            to.SgnLvlIntPrmErrRate = from.SgnLvlIntPrmErrRate;
            to.SgnLvlIntMinPrmErrRate = from.SgnLvlIntMinPrmErrRate;
            to.SgnLvlFnlPrmErrRate = from.SgnLvlFnlPrmErrRate;
            to.SgnLvlFnlMinPrmErrRate = from.SgnLvlFnlMinPrmErrRate;

            to.SlsIncBlnProfitId = from.SlsIncBlnProfitId;
            to.SlsCstBlnProfitId = from.SlsCstBlnProfitId;
            to.SlsExpBlnProfitId = from.SlsExpBlnProfitId;
            to.AdmExpBlnProfitId = from.AdmExpBlnProfitId;
            to.OthActBlnProfitId = from.OthActBlnProfitId;
            to.FnsInvActBlnProfitId = from.FnsInvActBlnProfitId;

            to.SclScrPblAccountId = from.SclScrPblAccountId;
            to.SclScrIntBalance = from.SclScrIntBalance;
            to.SclScrEndBalance = from.SclScrEndBalance;
        }

        /// <summary>
        /// Has the same body as the overload above with the parameters in the opposite order, and
        /// it writes from 'from' into 'to'.
        /// </summary>
        private void SetProperties(CalculationSetting from,FileSettings to)
        {
            to.SrcUserId = from.SrcUserId;
            to.SrcImpDtTime = from.SrcImpDtTime;
            to.SrcExpDtTime = from.SrcExpDtTime;
            to.SgnLvlIntPrmErrRate = from.SgnLvlIntPrmErrRate;
            to.SgnLvlIntMinPrmErrRate = from.SgnLvlIntMinPrmErrRate;
            to.SgnLvlFnlPrmErrRate = from.SgnLvlFnlPrmErrRate;
            to.SgnLvlFnlMinPrmErrRate = from.SgnLvlFnlMinPrmErrRate;

            to.SlsIncBlnProfitId = from.SlsIncBlnProfitId;
            to.SlsCstBlnProfitId = from.SlsCstBlnProfitId;
            to.SlsExpBlnProfitId = from.SlsExpBlnProfitId;
            to.AdmExpBlnProfitId = from.AdmExpBlnProfitId;
            to.OthActBlnProfitId = from.OthActBlnProfitId;
            to.FnsInvActBlnProfitId = from.FnsInvActBlnProfitId;

            to.SclScrPblAccountId = from.SclScrPblAccountId;
            to.SclScrIntBalance = from.SclScrIntBalance;
            to.SclScrEndBalance = from.SclScrEndBalance;
        }

        public void SaveCalculationSetting(CalculationSetting fileSettings)
        {


            // Loads a tracked entity so that the assignments below become changes the context can
            // save.
            var obj = TorbetoContext.Authors.Select(x => x).FirstOrDefault();
            var to = fileSettings;
            // When no row exists, the settings are dropped without error and nothing is inserted.
            if (obj != null)
            {
                SetProperties(obj, to);
                // Marks every column as changed, and nothing is written until SaveChanges runs on
                // this context.
                TorbetoContext.Entry(obj).State = EntityState.Modified;
            }
        }
    }
}
