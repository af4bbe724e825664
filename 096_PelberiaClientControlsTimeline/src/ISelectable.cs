/*
 * A selection flag, plus scaled position and duration for selectable incidents on the timeline.
 */
namespace Pelberia.Client.Controls.Timeline
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }

    public interface ISelectableIncident : ISelectable
    {
        double ScaledPosition { get; }
        double ScaledDuration { get; }
    }
}
