/*
 * Raw baseball event commands against the web API. They cover per-game paged reads, publish or
 * unpublish for a game and source, validation of a batch of entities, and a listing of the
 * validator rules. Each method builds a URI from the baseball base address and sends it through
 * the injected web API client; nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball
{
	public class BaseballEventsCommands : IBaseballEventsCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		/// <summary>
		/// Only Validate uses this path; the other methods build their routes from the base address
		/// directly.
		/// </summary>
		private string UrlPath => $"{this.settings.BaseballBaseAddress}/events";

		public BaseballEventsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// onlyAtbats is added only when it has a value and is lower-cased, so true becomes
		/// onlyAtbats=true. It is added before the paging parameters.
		/// </summary>
		public Task<PagedResponse<BaseballEntity>> GetByGame(string gameId, Source source, bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "events");
			if (onlyAtbats.HasValue)
			{
				requestUrl = this.uriBuilder.AppendQueryParameters(requestUrl, new System.Collections.Generic.KeyValuePair<string, string>("onlyAtbats", onlyAtbats.Value.ToString().ToLower()));
			}

			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);

			return this.webApiClient.Get<PagedResponse<BaseballEntity>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// isInternal picks the last segment: true sends unpublish and false sends publish. The
		/// POST has a null body.
		/// </summary>
		public Task<Response<IDictionary<string, long>>> Update(string gameId, Source source, bool isInternal, CancellationToken cancellationToken)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "events", isInternal ? "unpublish" : "publish");
			return this.webApiClient.Post<string, Response<IDictionary<string, long>>>(requestUrl, null, cancellationToken);
		}

		public Task<Response> Validate(IEnumerable<BaseballEntity> items, CancellationToken cancellationToken = default)
		{
            return this.webApiClient.Post<IEnumerable<BaseballEntity>, Response>(
                this.uriBuilder.Create(this.UrlPath, "validate"), items, cancellationToken);
		}

		/// <summary>
		/// Reads from validations then events under the base address, not from the events path.
		/// </summary>
		public Task<Response<IDictionary<string, System.Collections.Generic.ICollection<string>>>> DescribeValidatorRules(
			CancellationToken cancellationToken = default)
		{

			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "validations", "events");
			return this.webApiClient.Get<Response<IDictionary<string, System.Collections.Generic.ICollection<string>>>>(requestUrl, cancellationToken);
		}
	}
}
