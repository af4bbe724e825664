/*
 * Finds game players whose type T derives from Player, by first and last name, an optional birth
 * date and a team id, and returns them as a paged response.
 */
using System;
using LanvaLix;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;
namespace Pelberia.Api.Commands.Sport
{
	public interface IGamePlayersEntityCommands<T> where T : Player
	{
		Task<PagedResponse<GamePlayer<T>>> GetByPersonalDetailsAndTeam(string firstName, string lastName, DateTime? birthDate, string teamId, CancellationToken cancellationToken = default);
	}
}
