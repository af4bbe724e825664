/*
 * Contract for something that can be asked to refresh its timeline.
 */
namespace Pelberia.Editor.ViewModel.Interfaces;

interface IRefreshableTimelineContentBrdige
{
    void RefreshTimeline();
}
