/*
 * Maps a scouting context to a scouting type.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.Services.Scouting;

public interface IScoutingTypeMapper
{
    ScoutingType Map(ScoutingContext context);
}
