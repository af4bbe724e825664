/*
 * Exposes a game's target total, opponent total and margin as untyped values.
 */
namespace TelvaRia.Model.DataFilters.Games;

public interface IGameValue
{
    object GetTargetTeamTotal();

    object GetOpponentTeamTotal();

    object GetMargin();
}
