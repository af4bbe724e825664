/*
 * Fixed 16:9 text overlay canvas sizes; each side of the export size is 4/3 of CanvasSize.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public static class TextOverlayDefaults
{
    public static SKSize CanvasSize { get; } = new SKSize(960, 540);

    public static SKSize ExportCanvasSize { get; } = new SKSize(1280, 720);
}
