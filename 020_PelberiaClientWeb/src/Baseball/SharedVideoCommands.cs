/*
 * Creates a shared video link by POSTing the asset ids and an optional expiry in hours to the
 * shared-videos path under the base address. The typed create response is returned. It has no base
 * class, so its URL path is a private property, not an override.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using LanvaLix.Baseball;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class SharedVideoCommands : ISharedVideoCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public SharedVideoCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        private string UrlPath => $"{settings.BaseballBaseAddress}/shared-videos";

        /// <summary>
        /// Creates a new shared video link containing the asset ids provided.
        /// </summary>
        /// <returns>The share.</returns>
        public async Task<SharedVideoCreateResponse> Create(string[] assetIds, int? expirationHours, CancellationToken cancellationToken = default)
        {
            // The collection path alone is the endpoint; no extra segments are added.
            var url = uriBuilder.Create(UrlPath);
            // A null expirationHours is passed through as null in the body.
            var body = new SharedVideoRequest { AssetIds = assetIds, ExpirationHours = expirationHours};

            return await webApiClient.Post<SharedVideoRequest, SharedVideoCreateResponse>(url, body, cancellationToken);
        }
    }
}
