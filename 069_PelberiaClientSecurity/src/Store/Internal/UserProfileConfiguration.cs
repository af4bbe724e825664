/*
 * Holds the user's last selected sport as a stored setting.
 */
using LanvaLix.Sport;

namespace Pelberia.Client.Security.Store.Internal
{
    internal class UserProfileConfiguration : IUserProfileConfiguration
    {   
        public Sport LastSelectedSport { get; set; }
    }
}
