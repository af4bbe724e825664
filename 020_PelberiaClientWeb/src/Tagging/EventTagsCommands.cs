/*
 * Reads and writes event tags under the tagging base address, building every URI from UrlPath with
 * the inherited WebApiClient and UriBuilder. Lookups by event refs or by event ids are posts with
 * paging in the query, and the owner-team lookup is a get with an optional updatedSince filter.
 * Single and bulk writes share WriteOptions, which builds the dictionary handed to the client's
 * context parameter next to the body. Deleting by events reads the raw reply string itself and
 * turns an empty reply into an empty Response.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Tagging;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Client.Web.Tagging
{
    /// <summary>
    /// Event tags of the tagging service. The write options travel as query values, as the
    /// consolidated events' noQaMode does; bulk writes go to the bulk sub-route.
    /// </summary>
    public class EventTagsCommands : ReadOnlyCommands<EventTag>, IEventTagsCommands
    {
        /// <summary>
        /// Only settings is kept here; the client and the builder are reached through the base
        /// class's WebApiClient and UriBuilder.
        /// </summary>
        private readonly IWebClientSettings settings;

        public EventTagsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => settings.TaggingBaseAddress + "/eventtags";

        public Task<PagedResponse<EventTag>> GetByEvents(ICollection<SportEventRef> eventRefs, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Paging goes into the query because the body is taken by the collection of event
            // refs.
            var uri = UriBuilder.AppendPagingParameters(UriBuilder.Create(UrlPath, "byevents"), skip, take);
            return WebApiClient.Post<ICollection<SportEventRef>, PagedResponse<EventTag>>(uri, eventRefs, cancellationToken);
        }

        public Task<PagedResponse<EventTag>> GetByEvents(ICollection<uint> eventIids, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            var uri = UriBuilder.AppendPagingParameters(UriBuilder.Create(UrlPath, "byeventiids"), skip, take);
            return WebApiClient.Post<ICollection<uint>, PagedResponse<EventTag>>(uri, eventIids, cancellationToken);
        }

        public Task<PagedResponse<EventTag>> GetByOwnerTeam(string ownerTeamId, DateTime? updatedSince = default, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The owner team id becomes a path segment after byownerteam, and skip and take are
            // given to the builder.
            var uri = UriBuilder.Create(UrlPath, new[] { "byownerteam", ownerTeamId }, skip, take);
            // Without updatedSince no filter is sent; with it, the builder's
            // FormatDateTimeAsQueryParameter formats the date before it goes into the query.
            if (updatedSince.HasValue)
            {
                uri = UriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("updatedSince", UriBuilder.FormatDateTimeAsQueryParameter(updatedSince.Value)));
            }

            return WebApiClient.Get<PagedResponse<EventTag>>(uri, cancellationToken);
        }

        public Task<Response> Update(EventTag item, bool createProxyTags = false, bool ignoreExistingUpdatePolicy = false, CancellationToken cancellationToken = default)
        {
            // Both flags are always sent, so the defaults give createProxyTags=False and
            // ignoreExistingUpdatePolicy=False.
            return WebApiClient.Put<EventTag, Response>(UriBuilder.Create(UrlPath), item, WriteOptions(createProxyTags, ignoreExistingUpdatePolicy), cancellationToken);
        }

        public Task<Response> Update(IEnumerable<EventTag> items, bool createProxyTags = false, bool ignoreExistingUpdatePolicy = false, CancellationToken cancellationToken = default)
        {
            return WebApiClient.Put<IEnumerable<EventTag>, Response>(UriBuilder.Create(UrlPath, "bulk"), items, WriteOptions(createProxyTags, ignoreExistingUpdatePolicy), cancellationToken);
        }

        public Task<Response<string>> Create(EventTag item, bool createProxyTags = false, CancellationToken cancellationToken = default)
        {
            // Create passes null for the update-policy flag, so only createProxyTags goes into the
            // options.
            return WebApiClient.Post<EventTag, Response<string>>(UriBuilder.Create(UrlPath), item, WriteOptions(createProxyTags, null), cancellationToken);
        }

        public Task<Response<IEnumerable<string>>> Create(IEnumerable<EventTag> items, bool createProxyTags = false, CancellationToken cancellationToken = default)
        {
            return WebApiClient.Post<IEnumerable<EventTag>, Response<IEnumerable<string>>>(UriBuilder.Create(UrlPath, "bulk"), items, WriteOptions(createProxyTags, null), cancellationToken);
        }

        public async Task<Response> DeleteByEvents(ICollection<SportEventRef> eventRefs, CancellationToken cancellationToken = default)
        {
            // The delete-with-body call returns the reply as a raw string, so it is deserialized
            // by hand below.
            var reply = await WebApiClient.Delete(UriBuilder.Create(UrlPath, "byevents"), eventRefs, cancellationToken).ConfigureAwait(false);
            // A null or empty reply yields a new default Response instead of null; otherwise
            // Newtonsoft parses the JSON.
            return string.IsNullOrEmpty(reply) ? new Response() : Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(reply);
        }

        public Task Delete(string id, CancellationToken cancellationToken = default)
        {
            // The id is a single path segment, and the reply string the client returns is dropped.
            return WebApiClient.Delete(UriBuilder.Create(UrlPath, id), cancellationToken);
        }

        public Task Delete(IEnumerable<string> ids, CancellationToken cancellationToken = default)
        {
            // The bulk delete sends the list of ids as the body to the bulk route.
            return WebApiClient.Delete(UriBuilder.Create(UrlPath, "bulk"), ids, cancellationToken);
        }

        private static IDictionary<string, string> WriteOptions(bool createProxyTags, bool? ignoreExistingUpdatePolicy)
        {
            // bool.ToString gives "True" or "False" with a capital letter, and those are the
            // spellings the service receives.
            var options = new Dictionary<string, string> { ["createProxyTags"] = createProxyTags.ToString() };
            // A null flag leaves the key out entirely rather than sending a value.
            if (ignoreExistingUpdatePolicy.HasValue)
            {
                options["ignoreExistingUpdatePolicy"] = ignoreExistingUpdatePolicy.Value.ToString();
            }

            return options;
        }
    }
}
