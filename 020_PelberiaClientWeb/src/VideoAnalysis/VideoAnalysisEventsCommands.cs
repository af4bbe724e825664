/*
 * Posts a batch of predicted baseball events to the video analysis service's bulk endpoint and
 * returns the service's response, which wraps a list of strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.VideoAnalysis;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.VideoAnalysis;

namespace Pelberia.Client.Web.VideoAnalysis
{
    public class VideoAnalysisEventsCommands: IVideoAnalysisEventsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// The path is derived from settings on each access.
        /// </summary>
        private string UrlPath => settings.VideoAnalysisBaseAddress + "/predicted-baseball-events";

        public VideoAnalysisEventsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<Response<IEnumerable<string>>> Create(IEnumerable<AnalysedBaseballEvent> items, CancellationToken cancellationToken = default)
        {
            // "bulk" is appended as a path segment, giving "B/predicted-baseball-events/bulk",
            // where B is the video analysis base address.
            var uri = uriBuilder.Create(UrlPath, "bulk");
            // The two type arguments choose the overload that serializes the collection as the
            // body and deserializes the reply.
            return webApiClient.Post<IEnumerable<AnalysedBaseballEvent>, Response<IEnumerable<string>>>(uri, items, cancellationToken);
        }
    }
}
