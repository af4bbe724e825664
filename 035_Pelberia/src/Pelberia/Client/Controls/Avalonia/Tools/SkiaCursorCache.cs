/*
 * Maps the Skia layer's cursor types to Avalonia cursors; Initialize builds the table and
 * GetCursor looks entries up. Most entries wrap standard cursors, and the laser dot is drawn with
 * SkiaSharp into a small bitmap.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.Avalonia.Tools;

public class SkiaCursorCache
{
    private readonly Dictionary<SkiaCursorType, Cursor> _cursorsCache = new();

    /// <summary>
    /// Each call creates new Cursor objects and overwrites the entries. Until it has run, GetCursor
    /// returns only the default cursor.
    /// </summary>
    public void Initialize()
    {
        _cursorsCache[SkiaCursorType.Hand] = new Cursor(StandardCursorType.Hand);
        _cursorsCache[SkiaCursorType.Arrow] = new Cursor(StandardCursorType.Arrow);
        // On macOS both diagonal resize types use the horizontal resize cursor instead of corner
        // cursors.
        _cursorsCache[SkiaCursorType.ResizeDiagonalRight] = new Cursor(PlatformHelper.IsOsx ? StandardCursorType.SizeWestEast : StandardCursorType.BottomLeftCorner);
        _cursorsCache[SkiaCursorType.ResizeDiagonalLeft] = new Cursor(PlatformHelper.IsOsx ? StandardCursorType.SizeWestEast : StandardCursorType.BottomRightCorner);
        _cursorsCache[SkiaCursorType.ResizeVertical] = new Cursor(StandardCursorType.SizeNorthSouth);
        _cursorsCache[SkiaCursorType.ResizeHorizontal] = new Cursor(StandardCursorType.SizeWestEast);
        _cursorsCache[SkiaCursorType.Cross] = new Cursor(StandardCursorType.Cross);
        _cursorsCache[SkiaCursorType.Move] = new Cursor(StandardCursorType.DragMove);
        _cursorsCache[SkiaCursorType.DragCopy] = new Cursor(StandardCursorType.DragCopy);
        // The hotspot (8, 8) is the center of the 16 x 16 bitmap, where the dot is drawn.
        _cursorsCache[SkiaCursorType.LaserDot] = new Cursor(CreateLaserDotBitmap(), new global::Avalonia.PixelPoint(8, 8));
        _cursorsCache[SkiaCursorType.Ibeam] = new Cursor(StandardCursorType.Ibeam);
        _cursorsCache[SkiaCursorType.DragMove] = new Cursor(StandardCursorType.Arrow);
    }

    public Cursor GetCursor(SkiaCursorType type)
    {
        if (!_cursorsCache.TryGetValue(type, out var cursor))
        {
            // Unmapped types fall back to the default cursor rather than failing.
            return Cursor.Default;
        }

        return cursor;
    }

    private static Bitmap CreateLaserDotBitmap()
    {
        using var surface = SKSurface.Create(new SKImageInfo(16, 16, SKColorType.Bgra8888, SKAlphaType.Premul));

        var canvas = surface.Canvas;
        canvas.Clear(SKColors.Transparent);

        using var paint = new SKPaint
        {
            IsAntialias = true,
            Color = SKColor.Parse("#FFC107"),
            ImageFilter = SKImageFilter.CreateDropShadow(0f, 0f, 2f, 2f, SKColors.Black)
        };

        canvas.DrawCircle(8f, 8f, 3.5f, paint);

        // The drawing reaches Avalonia by encoding the snapshot as PNG and loading that stream
        // into a Bitmap.
        using var snapshot = surface.Snapshot();
        using var encoded = snapshot.Encode(SKEncodedImageFormat.Png, 100);
        return new Bitmap(encoded.AsStream());
    }
}
