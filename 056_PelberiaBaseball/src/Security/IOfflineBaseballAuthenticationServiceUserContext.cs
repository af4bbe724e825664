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
    }
}
