/*
 * Stand-alone client for the assets service's "/serverassets" endpoints, with no base class. It
 * keeps its own client, settings and URI builder, and offers a paged GET of server assets and a
 * POST that creates one.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    public class ServerAssetsCommands : IServerAssetsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        protected string UrlPath => $"{settings.AssetsBaseAddress}/serverassets";

        public ServerAssetsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<ServerAsset>> Get(int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Paging is appended to the bare collection address, so only skip and take follow
            // {UrlPath}.
            var uri = uriBuilder.AppendPagingParameters(uriBuilder.Create(UrlPath), skip, take);
            return webApiClient.Get<PagedResponse<ServerAsset>>(uri, cancellationToken);
        }

        public Task<string> Create(ServerAsset item, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath);
            // The object cast picks the Post overload that returns a string, which is returned as
            // is.
            return webApiClient.Post(uri, (object)item, cancellationToken);
        }
    }
}
