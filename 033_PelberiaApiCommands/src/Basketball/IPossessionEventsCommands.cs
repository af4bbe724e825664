/*
 * Extends the event commands for possessions with lookups by iids, by game, by league,
 * competition, team and season filters, and a descriptor-based Create. System is imported for the
 * Obsolete attribute.
 */
using System;
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix;
	using LanvaLix.Basketball;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public interface IPossessionEventsCommands : IEventCommands<PossessionEntity>
	{
		/// <summary>
		/// Obsolete with no message; GetByiidsAsync has the same parameters and return type.
		/// </summary>
		[Obsolete]
		Task<List<PossessionEntity>> GetAsync(List<uint> iids, CancellationToken cancellationToken = default);

		Task<List<PossessionEntity>> GetByiidsAsync(List<uint> iids, CancellationToken cancellationToken = default);

		/// <summary>
		/// Unlike IPlaylistsCommands.Create, which yields ints, this returns a paged response of
		/// possession entities.
		/// </summary>
		Task<PagedResponse<PossessionEntity>> Create(
			PossessionReportPlaylistDescriptor descriptor,
			int skip,
			int take,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// Overloads the obsolete GetAsync by parameter list and is itself not marked obsolete;
		/// here skip and take are required.
		/// </summary>
		Task<PagedResponse<PossessionEntity>> GetAsync(
			string leagueid,
			string competitionid,
			string teamid,
			string seasonid,
			bool offense,
			int skip,
			int take,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// Paging is optional here and defaults to null.
		/// </summary>
		Task<PagedResponse<PossessionEntity>> GetByGameAsync(
			string gameId,
			int? skip = null,
			int? take = null,
			CancellationToken cancellationToken = default);
	}
}
