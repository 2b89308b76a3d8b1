/*
 * Shared lookup values: a significance group id and account group full codes that
 * SelectionCalculatorBuilder passes to BelongToGroup.
 */
using Torbeto.Domain.Documents;

namespace Torbeto.Domain
{
    public static class Constants
    {
        public static int TrnSlsSgnLvlGroupId=2;
        public static AccountGroups AccountGroup = new AccountGroups();
    }

    public class AccountGroups
    {
        public string LongTermAssetFllCode = "A.1";
        public string ExpensesFllCode = "D";
        public string IncomeFllCode = "C";
    }
}
