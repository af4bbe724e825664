/*
 * Persistable players-filter selection: team selection plus selected player ids.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters;

public class PlayersBasedFilterSelectionState : ITeamDependentSelectionState
{
    public TeamFilterSelectionState Team { get; set; }

    public uint[] SelectedPlayersIids { get; set; }
}
