/*
 * Sends practice-session requests by building URLs under UrlPath. It stores only the settings
 * itself. All calls go through the UriBuilder and WebApiClient members that the base
 * ReadWriteCommands receives in the constructor.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.Practice;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class PracticeSessionCommands : ReadWriteCommands<PracticeSession>, IPracticeSessionCommands
    {
        private readonly IWebClientSettings settings;

        public PracticeSessionCommands(IWebClientSettings settings, IWebApiClient webApiClient, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        /// <summary>
        /// With base address B every URL here starts at B/practicesessions.
        /// </summary>
        protected override string UrlPath => $"{this.settings.BaseballBaseAddress}/practicesessions";

        public Task<PagedResponse<PracticeSession>> GetByCurrentUserTeam(
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Selects the sessions of the current user's team, which the server resolves, so no
            // user or team id is passed.
            var url = this.UriBuilder.Create(UrlPath, "currentuserteam");
            url = this.UriBuilder.AppendPagingParameters(url, skip, take);

            return this.WebApiClient.Get<PagedResponse<PracticeSession>>(url, cancellationToken);
        }

        /// <summary>
        /// PUTs the id list as the body to restore/bulk.
        /// </summary>
        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = UriBuilder.Create(UrlPath, "restore", "bulk");
            await WebApiClient.Put(url, ids, cancellationToken);
        }

        public async Task<PagedResponse<PracticeSession>> Search(
            SearchPracticeSessionParams searchParams,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = UriBuilder.Create(UrlPath, "search");
            // Paging goes in the query string while the search parameters go in the POST body.
            url = UriBuilder.AppendPagingParameters(url, skip, take);

            // The search object is serialized by the client as the body of a POST to search.
            return await WebApiClient.Post<SearchPracticeSessionParams, PagedResponse<PracticeSession>>(url, searchParams, cancellationToken);
        }
    }
}
