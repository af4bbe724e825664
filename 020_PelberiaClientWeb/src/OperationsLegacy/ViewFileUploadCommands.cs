/*
 * Fetches the content of one uploaded file from the legacy view-file-upload endpoint as a string,
 * identified by its unsigned id.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.OperationsLegacy;
using Newtonsoft.Json;
using Pelberia.Client.Web.Transport;
using System.Threading;

namespace Pelberia.Client.Web.OperationsLegacy
{
    public class ViewFileUploadCommands : IViewFileUploadCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IUriBuilder uriBuilder;
        private readonly IWebClientSettings settings;

        protected string UrlPath => settings.OperationsLegacyBaseAddress + "/ViewFileUpload";

        public ViewFileUploadCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<string> GetFileContent(uint iUploadFileID)
        {
            var url = uriBuilder.Create(UrlPath, "GetFileContent");
            
            // The id travels as the iUploadFileID query parameter, giving
            // .../ViewFileUpload/GetFileContent with iUploadFileID=5 for id 5.
            url = uriBuilder.AppendQueryParameters(url, new System.Collections.Generic.KeyValuePair<string, string>("iUploadFileID", iUploadFileID.ToString()));

            // The response is read as a plain string with no cancellation token, so the caller
            // cannot abort it.
            return webApiClient.Get<string>(url, CancellationToken.None);
        }
    }
}
