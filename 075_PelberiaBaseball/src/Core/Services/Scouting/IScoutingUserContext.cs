/*
 * Supplies the conference and league ids for scouting.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Core.Services.Scouting;

public interface IScoutingUserContext
{
    EntityId ConferenceId { get; }
    EntityId LeagueId { get; }
}
