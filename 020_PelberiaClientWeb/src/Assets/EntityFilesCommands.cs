/*
 * Client for the assets service's entity file endpoints under the assets base plus "/entityfiles".
 * Only the settings are kept here. The base ReadWriteCommands<EntityFile> receives the client and
 * builder, and both added methods reach them through its WebApiClient and UriBuilder members.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    public class EntityFilesCommands : ReadWriteCommands<EntityFile>, IEntityFilesCommands
    {
        private readonly IWebClientSettings settings;

        public EntityFilesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        public async Task<Response<List<EntityFileDownloadLinks>>> GetDownloadLinksByEntityIds(IEnumerable<string> entityIds, CancellationToken cancellationToken = default)
        {
            var uri = UriBuilder.Create(UrlPath, "downloadlinks");
            return await WebApiClient.Post<IEnumerable<string>, Response<List<EntityFileDownloadLinks>>>(uri, entityIds, cancellationToken);
        }

        public async Task<Response<List<EntityFile>>> GetByEntityAndType(string entityId, EntityType entityType, CancellationToken cancellationToken = default)
        {
            // The enum is cast to int so the address carries its number:
            // {UrlPath}/get/entity/{entityId}/type/3 for a member whose value is 3.
            var uri = UriBuilder.Create(UrlPath, "get", "entity", entityId, "type", ((int)entityType).ToString());
            return await WebApiClient.Get<Response<List<EntityFile>>>(uri, cancellationToken);
        }

        protected override string UrlPath => $"{settings.AssetsBaseAddress}/entityfiles";
    }
}
