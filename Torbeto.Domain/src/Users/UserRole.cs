namespace Torbeto.Domain.Users
{
    /// <summary>
    /// Display data for one role: description text, the role type and its ranking.
    /// </summary>
    public class UserRole
    {
        /// <summary>
        /// Rolės aprašas
        /// </summary>
        public string Description;
        /// <summary>
        /// Rolės tipas
        /// </summary>
        public RoleType Type;

        /// <summary>
        /// Rolės prioritetas
        /// </summary>
        public int Order;
    }
}
