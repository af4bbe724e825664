/*
 * Enumerates two orientations, Right and Left, for a flag.
 */
namespace Pelberia.Client.Controls.Slider.Shapes
{
  public enum FlagOrientation
  {
    Right,
    Left,
  }
}
