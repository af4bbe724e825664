/*
 * Wraps the security endpoints for external refresh tokens and app fingerprints. Every method
 * derives a token from CancellationToken.None through the injected factory and uses it both to
 * build the client and for the request. Responses are checked with ThrowIfFailedWhile when not
 * null, and the existence check turns an HTTP 404 into false.
 */
using Pelberia.Client.Web.Transport;
using System.Net;
using Pelberia.Data.Commands;
using LanvaLix;
using Pelberia.Client;
using LanvaLix.Security;

namespace Pelberia.Data.Web.Commands
{
    public class WebSecurityCommands : IDataSecurityCommands
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebSecurityCommands(Func<CancellationToken, ISynergyClient> clientFactory,
            Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _ctsFactory = ctsFactory;
        }

        public async Task<bool> ExternalRefreshTokenExists(string clientId)
        {
            var cts = _ctsFactory(CancellationToken.None);

            try
            {
                var response = await _clientFactory(cts).Security.ExternalRefreshTokens.ExternalRefreshTokenExists(clientId, cts);
                response?.ThrowIfFailedWhile("external refresh token exists");
                // A response that passes the check, or a null response, counts as existing; only a
                // thrown NotFound yields false.
                return true;
            }
            catch (HttpRequestException ex)
            {
                // Any other status is rethrown unchanged to the caller.
                if (ex.GetHttpStatusCode() == HttpStatusCode.NotFound)
                {
                    return false;
                }

                throw;
            }
        }

        public async Task<Response<List<ExternalAccessToken>>> GetExternalAccessToken(string clientId)
        {
            var cts = _ctsFactory(CancellationToken.None);
            var result = await _clientFactory(cts).Security.ExternalRefreshTokens.GetExternalAccessToken(clientId, cts);
            result?.ThrowIfFailedWhile("external refresh token exists");
            // A non-null result has passed ThrowIfFailedWhile by this point; a null result is
            // returned as is.
            return result;
        }

        public async Task PersistExternalRefreshToken(string clientId, string refreshToken)
        {
            var cts = _ctsFactory(CancellationToken.None);
            var response = await _clientFactory(cts).Security.ExternalRefreshTokens.PersistExternalRefreshToken(new ExternalRefreshToken
            {
                ClientId = clientId,
                Token = refreshToken,
            }, cts);
            response?.ThrowIfFailedWhile("external refresh token persist");
        }

        public async Task SendFingerprint(string appName, string appVersion)
        {
            var cts = _ctsFactory(CancellationToken.None);
            // One SHA-256 instance serves both hashes and is disposed when the method returns.
            using var alg = System.Security.Cryptography.SHA256.Create();
            var fidd = new Fingerprint
            {
                AppName = appName,
                AppVersion = appVersion,
                Fragments = new Dictionary<string, string>
                    {
                        { "UserNameHash", HashString(alg, Environment.UserName) },
                        { "MachineNameHash", HashString(alg, Environment.MachineName) },
                    },
            };
            // The fingerprint create response is not checked.
            await _clientFactory(cts).Security.Fingerprints.Create(fidd, cts);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and formats the digest with BitConverter as uppercase hex pairs
        /// joined by hyphens. For example, bytes 0x0A and 0xFF give "0A-FF", so a 32-byte SHA-256
        /// digest gives 95 characters.
        /// </summary>
        private string HashString(System.Security.Cryptography.HashAlgorithm alg, string str)
            => BitConverter.ToString(alg.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str)));
    }
}
