/*
 * Requests play-by-play link fetching for a game from one of two services that share the same
 * endpoint name: the legacy operations address or the basketball parsers address. Both public
 * methods build an identical parameter set from the query and hand it, with their base path, to
 * FetchData, which drops empty values and issues the GET.
 */
using Pelberia.Api.Commands.OperationsLegacy;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WebDataImporter = LanvaLix.OperationsLegacy.WebDataImporter;

namespace Pelberia.Client.Web.OperationsLegacy
{
    public class WebDataImporterCommands : IWebDataImporterCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IUriBuilder uriBuilder;
        private readonly IWebClientSettings settings;

        protected string UrlPath => settings.OperationsLegacyBaseAddress + "/WebDataImporter";

        /// <summary>
        /// Same WebDataImporter segment as UrlPath but on the parsers base address; this is the
        /// only difference between the two public methods.
        /// </summary>
        protected string ParsersUrlPath => settings.OperationsBasketballParsersAddress + "/WebDataImporter";

        public WebDataImporterCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<LanvaLix.Response<WebDataImporter.GameInsertResults>> FetchPlayByPlayLink(WebDataImporter.FetchPlayByPlayLinkQuery query)
        {
            return FetchData("FetchPlayByPlayLink", UrlPath, new Dictionary<string, string>()
            {
                { "GameId", query.GameId },
                { "SourceId", query.SourceId },
                { "SourceLeague", query.SourceLeague },
            });
        }

        public Task<LanvaLix.Response<WebDataImporter.GameInsertResults>> ParserFetchPlayByPlayLink(WebDataImporter.FetchPlayByPlayLinkQuery query)
        {
            return FetchData("FetchPlayByPlayLink", ParsersUrlPath, new Dictionary<string, string>()
            {
                { "GameId", query.GameId },
                { "SourceId", query.SourceId },
                { "SourceLeague", query.SourceLeague },
            });
        }

        /// <summary>
        /// Starts from urlPath plus the endpoint and appends each remaining parameter with its own
        /// AppendQueryParameters call, so GameId "9" with SourceId null and SourceLeague empty adds
        /// only GameId.
        /// </summary>
        private Task<LanvaLix.Response<WebDataImporter.GameInsertResults>> FetchData(string endpoint, string urlPath, Dictionary<string, string> parameters)
        {
            var url = uriBuilder.Create(urlPath, endpoint);
            foreach (var param in parameters)
            {
                // Null and empty values are skipped so they never reach the query string.
                if (!string.IsNullOrEmpty(param.Value))
                {
                    url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(param.Key, param.Value));
                }
            }

            return webApiClient.Get<LanvaLix.Response<WebDataImporter.GameInsertResults>>(url, CancellationToken.None);
        }
    }
}
