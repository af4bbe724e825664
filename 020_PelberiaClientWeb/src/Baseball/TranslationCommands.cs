/*
 * Client for the baseball service's translation endpoints under the baseball base plus
 * "/translations". It adds a paged lookup by application id to the inherited read and write calls.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball
{
    using ApplicationId = LanvaLix.Baseball.ApplicationId;
    public class TranslationCommands : ReadWriteCommands<Translation>, ITranslationCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        protected override string UrlPath => $"{settings.BaseballBaseAddress}/translations";

        public TranslationCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The application id is cast to int, so the address is {UrlPath}/byapp/{number}, for
        /// example byapp/2 for a member whose value is 2, with paging added by the builder.
        /// </summary>
        public async Task<PagedResponse<Translation>> GetByAppId(ApplicationId appId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
            => await webApiClient.Get<PagedResponse<Translation>>(uriBuilder.Create(UrlPath, new[] { "byapp", ((int)appId).ToString() }, skip, take), cancellationToken);
    }
}
