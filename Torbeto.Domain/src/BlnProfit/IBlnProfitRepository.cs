/*
 * Balance and profit line repository with tree queries, amounts, detail check documents, and save
 * and delete of single lines.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.BlnProfit
{
    /// <summary>
    /// The three line kinds a balance and profit line can belong to.
    /// </summary>
    public enum BlnProfitLineTypes
    {
        Asset,
        PorpertyAndLiabilities,
        ProfitAndLoss
    }

    public interface IBlnProfitRepository : IRepository<BlnProfit>
    {
        /// <summary>
        /// This overload takes a set of parent ids and an expand-all flag, while the next takes one
        /// nullable parent id and a type id.
        /// </summary>
        List<BlnProfitView> GetBlnProfits(int[] parentIds, bool expandAll);
        List<BlnProfitItemView> GetBlnProfits(int? parentId, int typeId);
        List<BlnProfitAmount> GetBlnProfitAmounts();
        BlnProfitItemView GetBlnProfit(int blnProfitId);
        List<BlnProfitDetailCheckDocument> GetBlnProfitDetailCheckDocument();
        void SaveBlnProfit(BlnProfitItemView type);
        void DeleteBlnProfit(int id);
    }
}
