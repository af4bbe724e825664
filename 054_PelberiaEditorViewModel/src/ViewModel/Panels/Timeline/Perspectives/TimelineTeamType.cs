/*
 * Names team views for timeline perspectives: regular, offense or defense.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives
{
    public enum TimelineTeamType
    {
        Regular,
        Offense,
        Defense
    }
}
