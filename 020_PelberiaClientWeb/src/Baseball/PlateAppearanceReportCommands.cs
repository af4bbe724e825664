/*
 * Fetches plate appearance reports from the baseball web API in two ways. The first overload posts
 * the bare expression list to the "render" endpoint. The second wraps the expressions and event
 * types in a PlateAppearanceReportDescriptor and posts it to the "descriptor" endpoint. Both use
 * the stored client, settings and URI builder and keep no other state.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Client.Web.Baseball
{
    public class PlateAppearanceReportCommands : IPlateAppearanceReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlateAppearanceReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PlateAppearanceReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "plateappearancereport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PlateAppearanceReportResult>>(url, expressions, cancellationToken);
        }

        /// <summary>
        /// A null eventTypes becomes an array holding only EventType.PlateAppearance, the same
        /// default the playlist client applies. An empty array is passed on unchanged.
        /// </summary>
        public async Task<List<PlateAppearanceReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, CancellationToken cancellationToken = default)
        {
            eventTypes ??= new[] { EventType.PlateAppearance };

            // The path differs from the first overload only in "descriptor" in place of "render",
            // with the same source segment.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "plateappearancereport", "descriptor", source.ToString() });
            var descriptor = new PlateAppearanceReportDescriptor
            {
                Expressions = expressions,
                EventTypes = eventTypes
            };

            return await webApiClient.Post<PlateAppearanceReportDescriptor, List<PlateAppearanceReportResult>>(url, descriptor, cancellationToken);
        }
    }
}
