using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;
using LanvaLix.Basketball;
using System.Collections.Generic;
using LanvaLix.Tagging;

namespace Pelberia.Client.Web.Basketball
{
    /// <summary>
    /// Synergy API customer tags commands
    /// </summary>
    public class CustomerTagsCommands : ReadWriteCommands<CustomerTag>, ICustomerTagsCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the tag queries below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public CustomerTagsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// <para>
        /// Gets a collection team tags for basketball authors
        /// </para>
        /// </summary>
        /// <param name="teamid">The team ID</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task with paged response containing paged response for basketball team tags authors.</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - Team cannot be found. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<User>> GetTagAuthorsAsync(string teamid, CancellationToken cancellationToken = default)
        {
            // The address is teams/{teamid}/tags/authors, with no paging parameters.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "teams", teamid, "tags", "authors");
            return webApiClient.Get<PagedResponse<User>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of tags for a particular team
        /// </para>
        /// </summary>
        /// <param name="teamid">The team ID</param>
        /// <param name="skip">The number of items to skip</param>
        /// <param name="take">The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task with paged response containing paged response for basketball team tags.</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - Team cannot be found. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<IEventTag>> GetTagsByTeamAsync(string teamid, int skip, int take, CancellationToken cancellationToken = default)
        {
            // Here skip and take are required ints, so paging parameters are always sent.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "teams", teamid, "tags");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<IEventTag>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of possession id's for the specified customer tags
        /// </para>
        /// </summary>
        /// <param name="descriptor">Possession report tags descriptor</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task with collection containing the requested possession identifiers.</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - Game or team cannot be found. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<List<int>> GetPossessionsAsync(PossessionReportTagsDescriptor descriptor, CancellationToken cancellationToken = default)
        {
            // The descriptor is posted to the "customertags/possessions" query address.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "customertags", "possessions");
            return webApiClient.Post<PossessionReportTagsDescriptor, List<int>>(uri, descriptor, cancellationToken);
        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/customertags";
    }
}
