/*
 * Exposes a leaderboard refresh message with no payload and a bool message for whether a refresh
 * is running.
 */
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface ILeaderboardsStateProvider
{
    IStateMessage RefreshData { get; }
    IStateMessage<bool> IsRefreshInProgress { get; }
}
