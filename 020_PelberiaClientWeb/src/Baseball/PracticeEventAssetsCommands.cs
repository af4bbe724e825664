/*
 * Looks up asset ids for practice sessions through the baseball web API. One overload sends a
 * single session id and the source as query parameters on a GET. The other posts a collection of
 * session ids, with the source in the path and an asLogged flag in the last segment. Both return
 * the ids as a list of strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;

namespace Pelberia.Client.Web.Baseball
{
    public sealed class PracticeEventAssetsCommands : IPracticeEventAssetsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventAssetsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<string>> GetAssetIds(string practiceSessionId, Source source, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practice-event-assets", "ids" });
            // The query keys come from nameof, so renaming practiceSessionId or source changes the
            // keys the server receives.
            url = uriBuilder.AppendQueryParameters(url, new[]
            {
                new KeyValuePair<string, string>(nameof(practiceSessionId), practiceSessionId),
                new KeyValuePair<string, string>(nameof(source), source.ToString())
            });
            return await webApiClient.Get<List<string>>(url, cancellationToken);
        }

        public async Task<List<string>> GetAssetIds(IEnumerable<string> practiceSessionIds, Source source, bool asLogged = false, CancellationToken cancellationToken = new CancellationToken())
        {
            // The flag is written into the segment text by interpolation rather than through
            // AppendQueryParameters, so it appears as "True" or "False".
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practice-event-assets", source.ToString(), $"ids?asLogged={asLogged}" });

            return await webApiClient.Post<IEnumerable<string>, List<string>>(url, practiceSessionIds, cancellationToken);
        }
    }
}
