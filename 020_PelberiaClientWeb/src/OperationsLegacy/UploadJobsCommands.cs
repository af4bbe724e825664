/*
 * Sends a set of encoded assets to the legacy customer-upload-jobs endpoint and returns the
 * response holding an unsigned number.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.OperationsLegacy;
using Newtonsoft.Json;
using Pelberia.Client.Web.Transport;
using LanvaLix.Operations;
using System.Threading;

namespace Pelberia.Client.Web.OperationsLegacy
{
    public class UploadJobsCommands : IUploadJobsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IUriBuilder uriBuilder;
        private readonly IWebClientSettings settings;

        protected string UrlPath => settings.OperationsLegacyBaseAddress + "/CustomerUploadJobs";

        public UploadJobsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<LanvaLix.Response<uint>> AddEncodedAssets(EncodedAssets assets)
        {
            var url = uriBuilder.Create(UrlPath, "AddEncodedAssets");
            // The assets object is serialized to a JSON string with Newtonsoft before posting, so
            // Post receives text rather than the object.
            var serialized = JsonConvert.SerializeObject(assets);

            // Uses CancellationToken.None, so the caller cannot cancel the call.
            return webApiClient.Post<LanvaLix.Response<uint>>(url, serialized, CancellationToken.None);
        }
    }
}
