/*
 * Client for tagging templates under the config base address plus "/tagging". It calls the web API
 * client directly instead of deriving from a command base class. Reads return one template by id,
 * or paged lists of team and system template references. Writes post or put the whole template to
 * the bare resource path, and a delete removes a team template by id.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Config
{
    public class TaggingTemplatesCommands : ITaggingTemplatesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public TaggingTemplatesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected string UrlPath => $"{settings.ConfigBaseAddress}/tagging";

        public Task<Response<TaggingTemplate>> Get(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.webApiClient.Get<Response<TaggingTemplate>>(uriBuilder.Create(this.UrlPath, id), cancellationToken);
        }

        public Task<PagedResponse<TaggingTemplateRef>> GetByUserTeam(int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The literal "team" segment selects the team's templates; skip and take go to the URI
            // builder along with it.
            return this.webApiClient.Get<PagedResponse<TaggingTemplateRef>>(uriBuilder.Create(this.UrlPath, new[] { "team" }, skip, take), cancellationToken);
        }

        public Task<PagedResponse<TaggingTemplateRef>> GetSystemTemplates(int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.webApiClient.Get<PagedResponse<TaggingTemplateRef>>(uriBuilder.Create(this.UrlPath, new[] { "system" }, skip, take), cancellationToken);
        }

        public Task<string> Create(TaggingTemplate template, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The template is passed to the post call typed as object, and the call's task yields
            // a string.
            return this.webApiClient.Post(uriBuilder.Create(this.UrlPath), (object)template, cancellationToken);
        }

        public Task Update(TaggingTemplate template, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Get and DeleteForTeam add an id segment, but this call does not; the template
            // travels only in the body.
            return this.webApiClient.Put(uriBuilder.Create(this.UrlPath), template, cancellationToken);
        }

        public Task DeleteForTeam(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.webApiClient.Delete(uriBuilder.Create(this.UrlPath, "team", id), cancellationToken);
        }
    }
}
