using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// Refresh tokens of outside services kept by the security service, by client id.
    /// </summary>
    public interface IExternalRefreshTokensCommands
    {
        Task<Response> PersistExternalRefreshToken(ExternalRefreshToken externalRefreshToken, CancellationToken ct = default);
        Task<Response<List<ExternalAccessToken>>> GetExternalAccessToken(string clientId, CancellationToken ct = default);
        Task<Response> ExternalRefreshTokenExists(string clientId, CancellationToken ct = default);
    }
}
