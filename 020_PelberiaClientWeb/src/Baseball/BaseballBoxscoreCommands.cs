/*
 * Baseball boxscore commands. The inherited read/write operations target the boxscores path under
 * the baseball base address, while GetByGame reads one game's boxscore through a games route
 * instead.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball
{
	public class BaseballBoxscoreCommands : ReadWriteCommands<BaseballBoxscore>, IBaseballBoxscoreCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		protected override string UrlPath => $"{this.settings.BaseballBaseAddress}/boxscores";

		public BaseballBoxscoreCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
			: base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// The route is the base address, games, gameId, the source's ToString name, then boxscore.
		/// It is built from the base address rather than UrlPath, so it does not sit under the
		/// boxscores path.
		/// </summary>
		public Task<Response<BaseballBoxscore>> GetByGame(string gameId, Source source, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "boxscore");

			return this.webApiClient.Get<Response<BaseballBoxscore>>(requestUrl, cancellationToken);
		}
	}
}
