/*
 * Reads the angle list from the assets service over HTTP. Each call builds the address from the
 * settings' assets base plus "/angles" and the sport id. It may add a type and name filter, then
 * hands the address to the web API client for a GET.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    public class AnglesCommands : IAnglesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public AnglesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<IList<Angle>> GetListAsync(string sportId, string type, string name, CancellationToken cancellationToken)
        {
            var uri = uriBuilder.Create(UrlPath, sportId);
            // The name filter only travels with the type filter: when type is null, any name given
            // is dropped.
            if (type != null)
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("type", type), new KeyValuePair<string, string>("name", name));
            }

            return webApiClient.Get<IList<Angle>>(uri, cancellationToken);
        }

        protected string UrlPath => $"{settings.AssetsBaseAddress}/angles";
    }
}
