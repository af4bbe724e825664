using System.Threading.Tasks;
using Pelberia.Data;

namespace Pelberia.Client.Security.Store
{
    /// <summary>
    /// Keeps the last signed-in user's name and tokens between runs; null when none is kept.
    /// </summary>
    public interface ICredentialStore
    {
        Task<IUserCredentials> LoadCredentials();

        Task SaveCredentials(IUserCredentials credentials);

        void Clear();
    }
}
