/*
 * Reads and writes hide-game-player flags on the sport service through ReadWriteCommands, with the
 * collection under "/hidegameplayerflags". GetFlag adds a lookup of one flag by player, season and
 * league.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
	public class HideGamePlayerFlagsCommands : ReadWriteCommands<HideGamePlayerFlag>, IHideGamePlayerFlagsCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public HideGamePlayerFlagsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		protected override string UrlPath => settings.SportBaseAddress + "/hidegameplayerflags";

		public Task<Response<HideGamePlayerFlag>> GetFlag(string playerId, string seasonId, string leagueId, CancellationToken cancellationToken = default)
		{
			// The path alternates labels and IDs, giving
			// hidegameplayerflags/getflag/player/{playerId}/season/{seasonId}/league/{leagueId},
			// with no paging.
			var url = uriBuilder.Create(settings.SportBaseAddress, "hidegameplayerflags", "getflag", "player", playerId, "season", seasonId, "league", leagueId);
			return webApiClient.Get<Response<HideGamePlayerFlag>>(url, cancellationToken);
		}
	}
}
