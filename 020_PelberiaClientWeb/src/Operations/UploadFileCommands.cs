/*
 * Builds upload-file requests under the operations base address plus /upload-files. Search sends
 * its filters as query parameters in a GET and returns the array it reads back.
 * UpdateUploadFileUploadAngle posts a new angle for one file, whose id goes in the path. This
 * class has no base class, so UrlPath is private.
 */
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for upload file commands
    /// </summary>
    public class UploadFileCommands : IUploadFileCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public UploadFileCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        private string UrlPath => $"{settings.OperationsBaseAddress}/upload-files";

        /// <inheritdoc />
        public async Task<UploadFile[]> Search(uint? gameId = null, uint? uploadJobId = null, uint? uploadFileId = null, uint[] uploadStatus = null)
        {
            var uri = uriBuilder.Create(UrlPath, "search");

            // The three id filters are keyed even when null, with the game id under the key
            // gameIid. Any status codes follow as indexed keys such as uploadStatus[0] and
            // uploadStatus[1].
            var queryParameters = new Dictionary<string, string>
            {
                ["gameIid"] = gameId.ToString(),
                ["uploadJobId"] = uploadJobId.ToString(),
                ["uploadFileId"] = uploadFileId.ToString()
            };
            if (uploadStatus != null && uploadStatus.Length > 0)
            {
                var i = 0;
                foreach (var status in uploadStatus)
                    queryParameters[$"uploadStatus[{i++}]"] = status.ToString();
            }

            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());

            // No paging parameters are added to this search.
            return await webApiClient.Get<UploadFile[]>(uri);
        }

        /// <inheritdoc />
        public async Task UpdateUploadFileUploadAngle(uint uploadFileId, uint uploadAngle)
        {
            var url = uriBuilder.Create(UrlPath, uploadFileId.ToString(), "upload-angle");
            // The body is an anonymous object whose single property takes the parameter's name,
            // uploadAngle.
            await webApiClient.Post(url, new { uploadAngle });
        }
    }
}
