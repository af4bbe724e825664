/*
 * Exposes state messages for moving between views: to the leaderboard, tag query builder or video
 * editor with their state, back with a Type, and out of the query builder.
 */
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface IAppNavigationStateProvider
{
    IStateMessage<ReportLineState> GoToLeaderboard { get; }
    IStateMessage<TagFiltersState> GoToTagQueryBuilder { get; }
    IStateMessage<VideoEditorContext> GoToVideoEditor { get; }
    IStateMessage<Type> GoBack { get; }
    IStateMessage LeaveQueryBuilder { get; }
}
