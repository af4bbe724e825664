/*
 * Extends the shape state contract with a court-type label toggle and handlers for mouse move and
 * release.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction;

public interface IShotChartShapeState : IShapeState
{
    public bool ShowCourtTypeLabel { get; set; }

    public void OnMouseMoved(MouseEventData eventData);

    public void OnMouseReleased(MouseEventData eventData);
}
