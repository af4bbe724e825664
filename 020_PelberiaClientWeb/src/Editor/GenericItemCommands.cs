/*
 * Sends generic-item requests under {EditorBaseAddress}/genericitems. It adds one lookup by item
 * type to the operations it inherits from ReadWriteCommands. It keeps its own references to the
 * same client and URI builder it passes to the base.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class GenericItemCommands : ReadWriteCommands<GenericItem>, IGenericItemCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public GenericItemCommands(IWebApiClient webApiClient,
            IWebClientSettings settings,
            IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        protected override string UrlPath => $"{settings.EditorBaseAddress}/genericitems";
        public async Task<Response<List<GenericItem>>> GetGenericItemByType(GenericItemType type, CancellationToken cancellationToken = new CancellationToken())
        {
            // The type goes in the path as its integer value, and the whole matching list comes
            // back in a single unpaged Response.
            var uri = uriBuilder.Create(UrlPath, "type", ((int)type).ToString());
            return await webApiClient.Get<Response<List<GenericItem>>>(uri, cancellationToken);
        }
    }
}
