/*
 * Background image settings: a path, raw image bytes, and horizontal and vertical alignment.
 */
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeImageBackgroundConfiguration
{
    string ImagePath { get; set; }
    byte[] ImageData { get; set; }
    Alignment ImageAlignment { get; set; }
    VerticalAlignment ImageVerticalAlignment { get; set; }
}
