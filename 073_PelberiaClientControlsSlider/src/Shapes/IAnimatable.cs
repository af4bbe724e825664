namespace Pelberia.Client.Controls.Slider.Shapes
{
  /// <summary>
  /// A slider shape that runs its own short animation and repaints the canvas while it runs.
  /// </summary>
  internal interface IAnimatable
  {
  }
}
