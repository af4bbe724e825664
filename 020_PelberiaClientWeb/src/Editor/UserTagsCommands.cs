/*
 * Read-write client for user tags under the editor base address plus "/usertags". It adds a paged
 * lookup of tags by template.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class UserTagsCommands : ReadWriteCommands<UserTag>, IUserTagsCommands
    {
        private readonly IWebClientSettings settings;

        public UserTagsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/usertags";
        public Task<PagedResponse<UserTag>> GetByTemplate(string templateId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Builds the path from "getbytemplate" and the template id and gives skip and take to
            // the builder. The next line passes the same values to the paging helper as well.
            var url = UriBuilder.Create(UrlPath, new[] { "getbytemplate", templateId }, skip, take);
            url = UriBuilder.AppendPagingParameters(url, skip, take);
            return WebApiClient.Get<PagedResponse<UserTag>>(url, cancellationToken);
        }
    }
}
