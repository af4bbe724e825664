/*
 * Groups the basketball command interfaces behind read-only properties, so one object gives access
 * to all of them.
 */
namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballCommandsContainer
	{
		IBoxscoresCommands Boxscores { get; }

		/// <summary>
		/// Exposes IPlaylistsCommands, the variant whose Create accepts a cancellation token, not
		/// the similarly named IPlaylistCommands.
		/// </summary>
		IPlaylistsCommands Playlists { get; }

		IReportsCommands Reports { get; }

		IPossessionEventsCommands PossessionEvents { get; }

		IPlayersCommands Players { get; }

		ICustomerTagsCommands CustomerTags { get; }

		/// <summary>
		/// These five properties, from leagues down to teams, cover the league structure.
		/// </summary>
		IBasketballLeaguesCommands BasketballLeagues { get; }

		IBasketballCompetitionsCommands BasketballCompetitions { get; }

		IBasketballConferencesCommands BasketballConferences { get; }

		IBasketballDivisionsCommands BasketballDivisions { get; }

		IBasketballTeamsCommands BasketballTeams { get; }

		IBasketballAnnotationCommands Annotations { get; }
	}
}
