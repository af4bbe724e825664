/*
 * Gives leaderboard code two bus channels: RefreshData, a trigger with no payload, and
 * IsRefreshInProgress, a boolean state. Both come from the given bus or MessageBus.Current.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class LeaderboardsStateProvider : ILeaderboardsStateProvider
{
    public LeaderboardsStateProvider()
        : this(MessageBus.Current)
    {
    }

    public LeaderboardsStateProvider(IMessageBus bus)
    {
        RefreshData = bus.GetStateMessage<LeaderboardsStateProvider>(nameof(RefreshData));
        IsRefreshInProgress = bus.GetStateMessage<bool, LeaderboardsStateProvider>(nameof(IsRefreshInProgress));
    }

    public IStateMessage RefreshData { get; }
    public IStateMessage<bool> IsRefreshInProgress { get; }
}
