using Torbeto.Domain.Accounts;

namespace Torbeto.Domain
{
    // Represents an interface for carrying out common, typical operations 
    // on data accounts, such as in image of a repository.
    public interface IAccountRepository
    {
        /// <summary>
        /// Looks up an account by its key.
        /// </summary>
        Account Find(int accountId);
        /// <summary>
        /// Looks up an account by its full code string rather than by key.
        /// </summary>
        Account FindByFullCode(string fullCode);
        /// <summary>
        /// Tells whether the account falls under the group account given by full code.
        /// </summary>
        bool IsAccountInGroup(Account account, string groupAccountFullCode);
    }
}
