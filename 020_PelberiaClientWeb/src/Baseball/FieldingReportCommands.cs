/*
 * Requests fielding reports from the baseball web API in four variants: general, fielder, fielder
 * direction and fielder extra effort. Each method builds a route under fieldingreport that ends in
 * render and the source, posts the expression list as the body, and returns the full list of
 * results without paging. Only the segments before render differ between the methods.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class FieldingReportCommands : IFieldingReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public FieldingReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<FieldingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The general report route has nothing between fieldingreport and render. The
            // expressions go in the body and no paging values are sent.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingreport", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<FieldingReportResult>>(uri, expressions, cancellationToken);
        }

        public async Task<List<FieldingReportResult>> GenerateFielderReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The extra fielder segment selects the per-fielder report. The body and result type
            // are the same as GenerateReport.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingreport", "fielder", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<FieldingReportResult>>(uri, expressions, cancellationToken);
        }

        public async Task<List<FieldingReportResult>> GenerateFielderDirectionReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // Adds a direction segment after fielder, so the route reads fieldingreport, fielder,
            // direction, render and then the source.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingreport", "fielder", "direction", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<FieldingReportResult>>(uri, expressions, cancellationToken);
        }

        public async Task<List<FieldingReportResult>> GenerateFielderExtraEffortReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // Uses extraeffort in place of direction after fielder. The request and result shapes
            // are unchanged from the other three methods.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingreport", "fielder", "extraeffort", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<FieldingReportResult>>(uri, expressions, cancellationToken);
        }
    }
}
