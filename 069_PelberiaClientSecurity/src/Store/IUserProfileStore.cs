using System.Threading.Tasks;
using Pelberia.Data;

namespace Pelberia.Client.Security.Store
{
    /// <summary>
    /// Keeps the last known user profile (for offline start) and each user's own settings.
    /// </summary>
    public interface IUserProfileStore
    {
        Task<IUserProfile> LoadProfile();

        Task SaveProfile(IUserProfile profile);

        /// <summary>
        /// Null when the user has no saved configuration.
        /// </summary>
        Task<IUserProfileConfiguration> LoadProfileConfiguration(string userName);

        Task SaveProfileConfiguration(IUserProfile profile);

        void Clear();
    }
}
