/*
 * SgnLvlGroup repository with tree and evaluation queries, a prefill step, saves of a group and of
 * initial amounts, delete by id, and a lookup of the group for an account.
 */
using Torbeto.Domain.SgnLvlGroup;
using System.Collections.Generic;

namespace Torbeto.Domain.SgnDstValuation
{
    /// <summary>
    /// Written as SgnLvlGroup.SgnLvlGroup because inside this namespace the bare name SgnLvlGroup
    /// resolves to the namespace, not the type.
    /// </summary>
    public interface ISgnLvlGroupRepository : IRepository<SgnLvlGroup.SgnLvlGroup> 
    {
        List<SgnLvlGroupView> GetSgnLvlGroups(int[] parentIds, bool expandAll);
        List<SgnLvlGroupEvaluation> GetSgnLvlEstabishments(int[] parentIds, bool expandAll);
        List<SgnLvlGroupItemView> GetSgnLvlGroups(int? parentIds);
        void PrefillSgnLvlGroupsEstablishment();
        SgnLvlGroupItemView GetSgnLvlGroup(int SgnLvlGroupId);
        void SaveSgnLvlGroupInitalAmounts(List<SgnLvlGroupInitialAmount> amounts);
        void SaveSgnLvlGroup(SgnLvlGroupItemView type);
        void DeleteSgnLvlGroup(int id);
        SgnLvlGroupItemView GetFinanceLineClosestSgnLvlGroupOfAccount(int accountId);
    }
}
