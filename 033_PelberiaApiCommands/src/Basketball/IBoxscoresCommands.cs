/*
 * Extends the base boxscore commands with team lookups and game-and-team lookups filtered by
 * season and competition, plus player boxscores for many games.
 */
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix;
	using LanvaLix.Basketball;
	using System.Threading;
	using System.Threading.Tasks;

	public interface IBoxscoresCommands : ICommandsBase<Boxscore>
	{
		/// <summary>
		/// Neither team lookup takes skip or take.
		/// </summary>
		Task<PagedResponse<Boxscore>> GetByTeam(
			string teamid,
			string seasonid,
			string competitionid,
			CancellationToken cancellationToken = default);

		Task<PagedResponse<Boxscore>> GetByGameAndTeam(
			string teamid,
			string gameid,
			string seasonid,
			string competitionid,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// The only method here with paging, and it accepts an array of game ids so many games can
		/// be covered in one call.
		/// </summary>
		Task<PagedResponse<PlayerBoxscore>> GetPlayerBoxscores(
			string[] gameIds,
			int? skip = default,
			int? take = default,
			CancellationToken cancellationToken = default);
	}
}
