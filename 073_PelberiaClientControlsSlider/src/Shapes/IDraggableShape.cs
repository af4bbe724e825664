/*
 * Contract for a shape moved by pixel deltas, with dragging state and cancellation.
 */
namespace Pelberia.Client.Controls.Slider.Shapes
{
  internal  interface IDraggableShape
  {
    float NudgePosition(float distanceInPixels);

    bool IsDragging { get; set; }

    void Cancel();
  }
}
