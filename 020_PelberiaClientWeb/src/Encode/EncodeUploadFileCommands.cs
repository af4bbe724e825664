/*
 * Fetches a single upload-file record from the encode service by its numeric id. The one method
 * builds a GET URI from the encode base address, the "upload-file" and "get-upload-file" segments
 * and the id. It returns the wrapped response from the web API client.
 */
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Encode;
using System;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Encode
{
    public class EncodeUploadFileCommands : IEncodeUploadFileCommands
    {
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;
        private readonly IWebApiClient _webApiClient;

        public EncodeUploadFileCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        public Task<Response<EncodeUploadFile>> GetUploadFile(uint uploadFileId)
        {
            // The id is unsigned, so it cannot be negative; it is written in decimal, e.g. 42
            // becomes "42".
            Uri url = _uriBuilder.Create(_settings.EncodeBaseAddress, "upload-file", "get-upload-file", uploadFileId.ToString());
            return _webApiClient.Get<Response<EncodeUploadFile>>(url);
        }
    }
}
