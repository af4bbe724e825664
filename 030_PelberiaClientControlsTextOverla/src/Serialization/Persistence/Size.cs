/*
 * Plain float pair used for persisted sizes such as the canvas maximum point, with explicit
 * conversions to and from SKSize and the legacy Point.
 */
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public struct Size
{
    public static Size Empty = new()
    {
        X = 0f,
        Y = 0f
    };

    public float X { get; set; }
    public float Y { get; set; }

    public static explicit operator Size(Point value)
    {
        return new Size
        {
            X = (float)value.X,
            Y = (float)value.Y
        };
    }

    /// <summary>
    /// Width becomes X and Height becomes Y, and the reverse operator maps them back, so an SKSize
    /// survives a round trip unchanged.
    /// </summary>
    public static explicit operator Size(SKSize value)
    {
        return new Size
        {
            X = value.Width,
            Y = value.Height
        };
    }

    public static explicit operator SKSize(Size value)
    {
        return new SKSize
        {
            Width = value.X,
            Height = value.Y
        };
    }
}
