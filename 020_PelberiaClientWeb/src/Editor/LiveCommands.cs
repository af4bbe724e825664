/*
 * Fetches live clips for one game from {EditorBaseAddress}/live/{GameId} with a single GET. When
 * the request sets UpdatesAfter, that time is added as a round-trip timestamp in the query string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class LiveCommands : ILiveCommands
    {
        /// <summary>
        /// The private field and the Settings property both hold the injected settings instance.
        /// Get reads the field.
        /// </summary>
        private readonly IWebClientSettings settings;

        public IWebApiClient WebApiClient { get; }

        public IUriBuilder UriBuilder { get; }

        public IWebClientSettings Settings { get; }

        public LiveCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder, IWebClientSettings settings)
        {
            WebApiClient = webApiClient;
            UriBuilder = uriBuilder;
            this.settings = settings;
            Settings = settings;
        }

        public Task<Response<LiveGameClipsResponse>> Get(
            LiveGameClipsRequest request,
            CancellationToken cancellationToken)
        {
            // The GameId is placed straight into the route string, so the request must not be
            // null.
            var uri = UriBuilder.Create($"{this.settings.EditorBaseAddress}/live/{request.GameId}");

            if (request.UpdatesAfter.HasValue)
            {
                // The parameter name is "UpdatesAfter", from nameof, and the value uses the "o"
                // round-trip format. Unlike the edits-folder GetUpdated, it is not converted to
                // UTC first.
                uri = UriBuilder.AppendQueryParameters(
                    uri,
                    new System.Collections.Generic.KeyValuePair<string, string>(
                        nameof(request.UpdatesAfter),
                        request.UpdatesAfter.Value.ToString("o")));
            }

            return WebApiClient.Get<Response<LiveGameClipsResponse>>(uri, cancellationToken);
        }
    }
}
