/*
 * Three command sets for the ticketing service, each a ReadWriteCommands subclass whose UrlPath
 * joins TicketingBaseAddress with tickets, groups or templates. The ticket commands add filtered
 * list posts and writes to per-ticket sub-routes. Every one of these extra calls passes the
 * default cancellation token, so callers cannot cancel them. Settings is the only state each class
 * keeps; the client and the URI builder come from the base.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.Ticketing;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Ticketing;

namespace Pelberia.Client.Web.Ticketing
{
    /// <summary>
    /// Tickets of the ticketing service: filtered lists are posted, comments and status changes
    /// go to the ticket's own sub-routes.
    /// </summary>
    public class TicketingTicketCommands : ReadWriteCommands<Ticket>, ITicketingTicketCommands
    {
        private readonly IWebClientSettings settings;

        public TicketingTicketCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => settings.TicketingBaseAddress + "/tickets";

        public Task<PagedResponse<Ticket>> GetFiltered(GetTicketList filter)
        {
            // The filter object is the POST body to tickets/filter; the extended variant differs
            // only by the added "extended" segment.
            return WebApiClient.Post<GetTicketList, PagedResponse<Ticket>>(UriBuilder.Create(UrlPath, "filter"), filter, default);
        }

        public Task<PagedResponse<Ticket>> GetFilteredExtended(GetTicketList filter)
        {
            return WebApiClient.Post<GetTicketList, PagedResponse<Ticket>>(UriBuilder.Create(UrlPath, "filter", "extended"), filter, default);
        }

        public Task AddComment(string id, Comment comment)
        {
            // The reply is typed as Response, but the returned Task carries no value, so callers
            // see only completion or a thrown error.
            return WebApiClient.Post<Comment, Response>(UriBuilder.Create(UrlPath, id, "comments"), comment, default);
        }

        public Task SetTicketStatus(string id, TicketStatus status)
        {
            // The status is the PUT body sent to tickets/{id}/status.
            return WebApiClient.Put<TicketStatus, Response>(UriBuilder.Create(UrlPath, id, "status"), status, default);
        }
    }

    /// <summary>
    /// Adds no calls of its own beyond the groups route.
    /// </summary>
    public class TicketingGroupCommands : ReadWriteCommands<Group>, ITicketingGroupCommands
    {
        private readonly IWebClientSettings settings;

        public TicketingGroupCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => settings.TicketingBaseAddress + "/groups";
    }

    public class TicketingTemplateCommands : ReadWriteCommands<Template>, ITicketingTemplateCommands
    {
        private readonly IWebClientSettings settings;

        public TicketingTemplateCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => settings.TicketingBaseAddress + "/templates";
    }
}
