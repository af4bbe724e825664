/*
 * Read-write client for tag hierarchies under the editor base address plus "/taghierarchies". It
 * adds a paged lookup by sport.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class TagHierarchiesCommands : ReadWriteCommands<TagHierarchy>, ITagHierarchiesCommands
    {
        private readonly IWebClientSettings settings;

        public TagHierarchiesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/taghierarchies";
        public Task<PagedResponse<TagHierarchy>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Builds the path from "getbysport" and the sport id and passes skip and take to the
            // builder. The next line passes the same skip and take to the paging helper as well.
            var url = UriBuilder.Create(UrlPath, new[] { "getbysport", sportId }, skip, take);
            url = UriBuilder.AppendPagingParameters(url, skip, take);
            return WebApiClient.Get<PagedResponse<TagHierarchy>>(url, cancellationToken);
        }
    }
}
