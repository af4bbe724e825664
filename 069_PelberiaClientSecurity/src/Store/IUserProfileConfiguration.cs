using LanvaLix.Sport;

namespace Pelberia.Client.Security.Store
{
    /// <summary>
    /// A user's settings kept across sessions.
    /// </summary>
    public interface IUserProfileConfiguration
    {
        Sport LastSelectedSport { get; }
    }
}
