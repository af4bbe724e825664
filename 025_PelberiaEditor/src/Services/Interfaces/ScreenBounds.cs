/*
 * An immutable screen rectangle with right and bottom edges and a point test. The right and bottom
 * edges count as inside.
 */
namespace Pelberia.Editor.Services.Interfaces;

public class ScreenBounds
{
  public ScreenBounds(int x, int y, int width, int height)
  {
    X = x;
    Y = y;
    Width = width;
    Height = height;
  }

  public int X { get; }
  public int Y { get; }

  public int Width { get; }
  public int Height { get; }

  public int Right => X + Width;
  public int Bottom => Y + Height;

  public bool Contains(int x, int y)
  {
    // Edges are inclusive: with X = 0 and Width = 10, the point x = 10 is inside.
    return ((x >= X) && (x <= Right)) && ((y >= Y) && (y <= Bottom));
  }
}
