namespace Torbeto.Domain.Users
{
    /// <summary>
    /// Repository for the users of a file.
    /// </summary>
    public interface IUsersRepository : IRepository<Torbeto.Domain.User.Users>
    {
    }
}
