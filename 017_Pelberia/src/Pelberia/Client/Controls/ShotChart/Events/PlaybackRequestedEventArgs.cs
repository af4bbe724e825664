/*
 * Event data carrying the id of the point chosen for playback.
 */
namespace Pelberia.Client.Controls.ShotChart.Events;

public class PlaybackRequestedEventArgs(Guid selectedPoint) : EventArgs
{
    public Guid SelectedPoint { get; set; } = selectedPoint;
}
