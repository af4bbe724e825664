using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Security
{
    /// <summary>
    /// Sends external refresh token requests to two route groups under the security base address.
    /// </summary>
    public class ExternalRefreshTokensCommands : IExternalRefreshTokensCommands
    {
        #region Fields

        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        #endregion

        #region Properties

        /// <summary>Gets the URL path.</summary>
        /// <value>The URL path.</value>
        private string UrlPath => settings.SecurityBaseAddress + "/external-refresh-tokens";

        /// <summary>Gets the URL path.</summary>
        /// <value>The URL path.</value>
        private string ClientsRefreshTokensUrlPath => settings.SecurityBaseAddress + "/clients";

        #endregion

        #region Constructors

        public ExternalRefreshTokensCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Persists the external refresh token.
        /// </summary>
        /// <param name="externalRefreshToken">The external refresh token.</param>
        /// <param name="ct">The ct.</param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="External Refresh Tokens" functionType="general" group="Commands">Command for work with external refresh tokens.</utmdoc>
        /// <utmdoc functionType="post" name="Persist external refresh token">This command persists an external refresh token.</utmdoc>
        public async Task<Response> PersistExternalRefreshToken(ExternalRefreshToken externalRefreshToken, CancellationToken ct = default)
        {
            return await webApiClient.Post<ExternalRefreshToken, Response>(uriBuilder.Create(UrlPath), externalRefreshToken, ct);
        }

        /// <summary>
        /// Gets the external access token.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="ct">The ct.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Get external access token">This command gets an external access token based on the client identifier.</utmdoc>
        public async Task<Response<List<ExternalAccessToken>>> GetExternalAccessToken(string clientId, CancellationToken ct = default)
        {
            // The client id is a path segment under /clients, not under the
            // external-refresh-tokens path.
            return await webApiClient.Get<Response<List<ExternalAccessToken>>>(uriBuilder.Create(ClientsRefreshTokensUrlPath, clientId, "external-access-tokens"), ct);
        }

        /// <summary>
        /// Externals the refresh token exists.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="ct">The ct.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Check external refresh tokens existence">This command checks the external refresh tokens existence based on the client identifier.</utmdoc>
        public async Task<Response> ExternalRefreshTokenExists(string clientId, CancellationToken ct = default)
        {
            // The result comes back as a Response only, with no payload.
            return await webApiClient.Get<Response>(uriBuilder.Create(ClientsRefreshTokensUrlPath, clientId, "external-refresh-tokens-existence"), ct);
        }

        #endregion
    }
}
