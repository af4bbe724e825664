/*
 * Extends the generic applied filter messages with four more: team filter application, a reset
 * with no payload, loaded multi-game heat map shots, and a refresh notice that carries a string.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Core.StateProviders;

public interface IAppliedFilterStateProvider : IAppliedGenericFilterStateProvider
{
    IStateMessage<TeamFilterArgs> ApplyTeamFilter { get; }
    IStateMessage ResetAllFilters { get; }
    IStateMessage<IReadOnlyCollection<HeatMapShot>> MultigameShotsLoaded { get; }
    IStateMessage<string> FiltersRefreshed { get; }
}
