/*
 * Looks up a single BalanceProfitLine by its integer id.
 */
using Torbeto.Domain.BlnProfit;
using System.Linq.Expressions;

namespace Torbeto.Domain
{
    public interface IBalanceProfitRepository
    {
        BalanceProfitLine Find(int balanceProfitId);
    }
}
