using Pelberia.Api.Commands.Operations;
using LanvaLix;
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for logger report commands
    /// </summary>
    public class LoggerReportCommands : ILoggerReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerReportCommands"/> class.
        /// </summary>
        /// <param name="webApiClient">The web API client.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="uriBuilder">The URI builder.</param>
        public LoggerReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.settings = settings;
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        /// <inheritdoc />
        public async Task<Response> SendBaseballReportOnGamePublish(string gameId, CancellationToken cancellationToken = default)
        {
            // The game id is the last path segment, so a null or empty id changes the URL; it is
            // not checked. An empty string is posted as the body.
            var uri = uriBuilder.Create(settings.OperationsBaseAddress, "baseball", "qa-reports", "send-report", gameId);
            return await webApiClient.Post<Response>(uri, "", cancellationToken);
        }

        /// <inheritdoc />
        public async Task<Response> SendSoftballReportOnGamePublish(string gameId, CancellationToken cancellationToken = default)
        {
            // This is the same request as the baseball one with only the sport segment differing;
            // keep both in step.
            var uri = uriBuilder.Create(settings.OperationsBaseAddress, "softball", "qa-reports", "send-report", gameId);
            return await webApiClient.Post<Response>(uri, "", cancellationToken);
        }
    }
}
