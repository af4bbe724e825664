/*
 * Declares security operations: checking for and persisting an external refresh token per client
 * id, sending an app fingerprint, and fetching external access tokens wrapped in a response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Security;

namespace Pelberia.Data.Commands;

public interface IDataSecurityCommands
{
    Task<bool> ExternalRefreshTokenExists(string clientId);

    Task PersistExternalRefreshToken(string clientId, string refreshToken);

    Task SendFingerprint(string appName, string appVersion);

    Task<LanvaLix.Response<List<ExternalAccessToken>>> GetExternalAccessToken(string clientId);
}
