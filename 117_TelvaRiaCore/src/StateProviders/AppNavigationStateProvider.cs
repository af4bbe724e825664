/*
 * Exposes navigation requests as typed state messages from a ReactiveUI message bus: opening the
 * leaderboard, tag query builder or video editor, going back to a view type, and leaving the query
 * builder. Each channel is created once in the constructor from the provider type and the
 * property's name.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class AppNavigationStateProvider : IAppNavigationStateProvider
{
    /// <summary>
    /// The parameterless constructor binds to the shared MessageBus.Current, while the other
    /// constructor lets a caller supply a different bus.
    /// </summary>
    public AppNavigationStateProvider()
        : this(MessageBus.Current)
    {
    }

    public AppNavigationStateProvider(IMessageBus bus)
    {
        GoToLeaderboard = bus.GetStateMessage<ReportLineState, AppNavigationStateProvider>(nameof(GoToLeaderboard));
        GoToTagQueryBuilder = bus.GetStateMessage<TagFiltersState, AppNavigationStateProvider>(nameof(GoToTagQueryBuilder));
        GoToVideoEditor = bus.GetStateMessage<VideoEditorContext, AppNavigationStateProvider>(nameof(GoToVideoEditor));
        GoBack = bus.GetStateMessage<Type, AppNavigationStateProvider>(nameof(GoBack));
        LeaveQueryBuilder = bus.GetStateMessage<AppNavigationStateProvider>(nameof(LeaveQueryBuilder));
    }

    public IStateMessage<ReportLineState> GoToLeaderboard { get; }
    public IStateMessage<TagFiltersState> GoToTagQueryBuilder { get; }
    public IStateMessage<VideoEditorContext> GoToVideoEditor { get; }
    public IStateMessage<Type> GoBack { get; }
    public IStateMessage LeaveQueryBuilder { get; }
}
