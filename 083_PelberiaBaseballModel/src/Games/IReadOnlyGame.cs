/*
 * Declares getter-only access to a game's teams, schedule, phases, competition, errors, owner and
 * per-team pitch-call strings, so holders can read a game but not reassign its properties.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.Games
{
	public interface IReadOnlyGame
	{
		EntityId	Id {get;}

		IReadOnlyGameTeam AwayTeam { get; }
		IReadOnlyGameTeam HomeTeam { get; }
		DateTime Date { get; }
		DoubleHeader DoubleHeader { get; }
		LoggingPhase LogPhase { get; }
		OpsPhase OpsPhase { get; }
		Competition Competition { get; }
		Season Season {get;}
		int ScheduledInningsCount { get; }
		GameErrorInfo Errors { get; }
		
		AggregateRootType AggregateRootType { get; }
		EntityId SportId { get; }
		
		/// <summary>
		/// Only the property is read-only; the returned List itself stays mutable, so callers can
		/// still add or remove labels.
		/// </summary>
		List<TrainingWorkoutLabel> Labels { get; }
		
		IEnumerable<string> PitchComAwayTeam { get;}
		IEnumerable<string> PitchComHomeTeam { get; }
		
		OwnerInfo Owner { get; }
	}
}
