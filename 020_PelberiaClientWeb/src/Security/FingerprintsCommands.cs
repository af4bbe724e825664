using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Security
{
    public class FingerprintsCommands : IFingerprintsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="FingerprintsCommands"/> class.
        /// </summary>
        /// <param name="webApiClient"></param>
        /// <param name="settings"></param>
        /// <param name="uriBuilder"></param>
        public FingerprintsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Create fingerprint that can be bound to the session on authentication.
        /// </summary>
        /// <param name="fingerprint">The fingerprint.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="Fingerprints" functionType="general" group="Commands">Commands for work with fingerprints.</utmdoc>
        /// <utmdoc functionType="post" name="Create Fingerprint">This command creates a fingerprint that can be bound to the session on authentication.</utmdoc>
        public async Task Create(Fingerprint fingerprint, CancellationToken cancellationToken = default)
        {
            // Route: {SecurityBaseAddress}/fingerprints.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "fingerprints");

            // No response body is read, so the created fingerprint is not returned to the caller.
            await webApiClient.Post<Fingerprint>(uri, fingerprint, cancellationToken);
        }
    }
}
