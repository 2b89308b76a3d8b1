/*
 * Gives user persistence through the generic Repository base for Users, adding only a typed
 * accessor to the context passed to the constructor.
 */
using Torbeto.Domain;
using Torbeto.Domain.Documents;
using Torbeto.Domain.User;
using Torbeto.Domain.Users;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class UsersRepository : Repository<Users>, IUsersRepository
    {
        #region Constructors
        public UsersRepository(TorbetoContext context) : base(context) { }
        public TorbetoContext TorbetoContext { get { return this.Context as TorbetoContext; } }
        #endregion
    }
}
