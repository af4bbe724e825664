/*
 * Fetches the list of angles for one sport from the baseball web API, building the request URI
 * from the settings' baseball base address and sending it through the injected web API client.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Baseball
{
	public class AnglesCommands : IAnglesCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public AnglesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		protected string UrlPath => $"{this.settings.BaseballBaseAddress}/angles";

		/// <summary>
		/// sportId becomes a path segment after the angles path. type and name become query
		/// parameters only when they hold non-whitespace text, so passing " " has the same effect
		/// as passing null.
		/// </summary>
		public Task<IList<Angle>> GetList(string sportId, string type = null, string name = null, CancellationToken cancellationToken = default)
		{
			var requestUri = this.uriBuilder.Create(this.UrlPath, sportId);

			if (!string.IsNullOrWhiteSpace(type))
			{
				requestUri = this.uriBuilder.AppendQueryParameters(requestUri, new KeyValuePair<string, string>("type", type));
			}

			if (!string.IsNullOrWhiteSpace(name))
			{
				requestUri = this.uriBuilder.AppendQueryParameters(requestUri, new KeyValuePair<string, string>("name", name));
			}

			return this.webApiClient.Get<IList<Angle>>(requestUri, cancellationToken);
		}
	}
}
