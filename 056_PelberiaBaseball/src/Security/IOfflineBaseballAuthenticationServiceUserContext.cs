using Pelberia.Baseball.Model;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Security
{
    public interface IOfflineBaseballAuthenticationServiceUserContext
    {
        /// <summary>
        /// When true, Login may take the cached offline path.
        /// </summary>
        bool HasCurrent { get; }

        void Set(User user, Team? team = null);

        /// <summary>
        /// Sets the signed-in web user before the app's user is made from it, so the user's local
        /// database is open to keep it.
        /// </summary>
        void Set(LanvaLix.Security.User user);
    }
}
