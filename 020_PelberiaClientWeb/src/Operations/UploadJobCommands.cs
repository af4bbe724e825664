/*
 * Builds upload-job requests under the operations base address plus /upload-jobs, on top of the
 * generic read and write requests of ReadWriteCommands<UploadJob>. SearchByGameAndUploadFileTypes
 * sends a game id and indexed numeric file types as query parameters. GetByIid looks a job up by
 * its numeric iid in the path. Both methods pass their cancellation token on to the client.
 */
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for upload job commands
    /// </summary>
    public class UploadJobCommands : ReadWriteCommands<UploadJob>, IUploadJobCommands
    {
        /// <summary>
        /// Kept here as well as passed to the base, so the two methods below can send their own
        /// requests.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        /// <summary>
        /// Set after the base constructor has run and read on every UrlPath access.
        /// </summary>
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public UploadJobCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }


        /// <inheritdoc />
        protected override string UrlPath => $"{settings.OperationsBaseAddress}/upload-jobs";

        /// <inheritdoc />
        public Task<IEnumerable<UploadJobFile>> SearchByGameAndUploadFileTypes(string gameId, UploadFileType[] uploadFileTypes, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "search-by-game-upload-file-types");

            var queryParameters = new Dictionary<string, string>
            {
                ["gameId"] = gameId,
            };
            // Each file type is sent as numeric text from ToString("d") under uploadFileTypes[0],
            // uploadFileTypes[1] and so on. With no types, only gameId is sent.
            if (uploadFileTypes != null && uploadFileTypes.Length > 0)
            {
                var i = 0;
                foreach (var type in uploadFileTypes)
                    queryParameters[$"uploadFileTypes[{i++}]"] = type.ToString("d");
            }

            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            
            return webApiClient.Get<IEnumerable<UploadJobFile>>(uri, cancellationToken);
        }

        /// <inheritdoc />
        public Task<Response<UploadJob>> GetByIid(uint iid, CancellationToken cancellationToken)
        {
            // The iid is turned into decimal text and placed as its own segment after iid. There
            // is no argument check, since a uint cannot be null.
            var uri = uriBuilder.Create(UrlPath, "iid", iid.ToString());
            return webApiClient.Get<Response<UploadJob>>(uri, cancellationToken);
        }
    }
}
