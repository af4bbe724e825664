/*
 * Sends practice-session-player requests under the practice-session-players path of the base
 * address. Single-session lookups use a GET with the id in the path. Multi-session lookups POST
 * the id list as the body, with paging handed to the URI builder's Create overload. Restore is
 * routed through the inherited UriBuilder and WebApiClient members, while the other methods use
 * this class's own copies.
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
    public class PracticeSessionPlayerCommands : ReadWriteCommands<PracticeSessionPlayer>, IPracticeSessionPlayerCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeSessionPlayerCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// With base address B, URLs here start at B/practice-session-players.
        /// </summary>
        protected override string UrlPath => $"{settings.BaseballBaseAddress}/practice-session-players";

        public async Task<PagedResponse<PracticeSessionPlayer>> GetByPracticeSession(string practiceSessionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The session id is a path segment: session/{practiceSessionId}, with skip and take
            // passed to the Create overload.
            var url = uriBuilder.Create(UrlPath, new[] { "session", practiceSessionId }, skip, take);
            return await webApiClient.Get<PagedResponse<PracticeSessionPlayer>>(url, cancellationToken);
        }

        public async Task<PagedResponse<PracticeSessionPlayer>> GetByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Posting the ids lets the caller ask for many sessions in one call without putting
            // them all in the URL.
            var url = uriBuilder.Create(UrlPath, new[] { "by-sessions" }, skip, take);
            return await webApiClient.Post<IEnumerable<string>, PagedResponse<PracticeSessionPlayer>>(url, practiceSessionIds, cancellationToken);
        }

        public async Task<PagedResponse<PracticeSessionPlayer>> GetStartingByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same body and paging as GetByPracticeSessions, but posted to starting-by-sessions.
            var url = uriBuilder.Create(UrlPath, new[] { "starting-by-sessions" }, skip, take);
            return await webApiClient.Post<IEnumerable<string>, PagedResponse<PracticeSessionPlayer>>(url, practiceSessionIds, cancellationToken);
        }

        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The ids to restore are the PUT body to restore/bulk.
            var url = UriBuilder.Create(UrlPath, "restore", "bulk");
            await WebApiClient.Put(url, ids, cancellationToken);
        }
    }
}
