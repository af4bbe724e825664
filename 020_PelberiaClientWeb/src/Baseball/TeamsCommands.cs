/*
 * Team requests inherit their read/write calls from ReadWriteCommands pointed at the teams path.
 * One added method POSTs a map of external source ids to the externalids/update/{type} endpoint.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix.Sport;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class TeamsCommands : ReadWriteCommands<Team>, ITeamsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public TeamsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.BaseballBaseAddress}/teams";

        public async Task UpdateExternalIds(ExternalSourceType type, 
            Dictionary<string, IEnumerable<ExternalSourceId>> dict, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The ExternalSourceType member name is the final path segment.
            var url = uriBuilder.Create(UrlPath, "externalids", "update", type.ToString());
            // The dictionary is the POST body; any reply content is discarded and only completion
            // is awaited.
            await webApiClient.Post(url, dict, cancellationToken);
        }
    }
}
