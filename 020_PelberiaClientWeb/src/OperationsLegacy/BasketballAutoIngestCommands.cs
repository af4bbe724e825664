/*
 * Posts a single game id to the legacy basketball auto-ingest endpoint and returns the server's
 * response holding a list of unsigned ids.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.OperationsLegacy;
using Newtonsoft.Json;
using System.Collections.Generic;
using Pelberia.Client.Web.Transport;
using System.Threading;

namespace Pelberia.Client.Web.OperationsLegacy
{
    public class BasketballAutoIngestCommands : IBasketballAutoIngestCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IUriBuilder uriBuilder;
        private readonly IWebClientSettings settings;

        protected string UrlPath => settings.OperationsLegacyBaseAddress + "/BasketballAutoIngest";

        public BasketballAutoIngestCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<LanvaLix.Response<IList<uint>>> CreateAutoIngestScrapingJobs(uint GameIid)
        {
            var url = uriBuilder.Create(UrlPath, "CreateAutoIngestScrapingJobs");
            // The id is turned into JSON text first, so 42 becomes the string "42", and that
            // string is what Post receives.
            var serialized = JsonConvert.SerializeObject(GameIid);

            // CancellationToken.None is passed, so the caller cannot cancel this request.
            return webApiClient.Post<LanvaLix.Response<IList<uint>>>(url, serialized, CancellationToken.None);
        }
    }
}
