/*
 * Event data listing the selected point ids, with flags for multi-selection and dragging.
 */
namespace Pelberia.Client.Controls.ShotChart.Events;

public class SelectedPointsChangedEventArgs(Guid[] selectedPoints, bool isMultiSelection, bool isDragging) : EventArgs
{
    public Guid[] SelectedPoints { get; set; } = selectedPoints;
    public bool IsMultiSelection { get; } = isMultiSelection;
    public bool IsDragging { get; } = isDragging;
}
