/*
 * Lists the ways a pitch can be presented, with Default last.
 */
namespace Pelberia.Baseball.Core.ViewModels.Games;

public enum PitchPresentationType
{
    StartPlayersOnBase,
    EndPlayersOnBase,
    RunsAndEndPlayersOnBase,
    Default
}
