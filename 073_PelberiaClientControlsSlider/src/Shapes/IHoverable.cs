/*
 * Hit-testable shape that also carries a settable hovered state.
 */
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Slider.Shapes
{
  internal interface IHoverable : IHitTestable
  {
    bool IsHovered { get; set; }
  }
}
