/*
 * Combines row matching and team or player categorization with a timeline team type.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

internal interface IUserTagRow : IRowViewModel, ICategorizedRowViewModel
{
    TimelineTeamType TeamType { get; }
}
