/*
 * Lays a view out at the given size from the origin and records its background layer into an
 * SKPicture owned by the caller; the recorder and canvas are disposed on return.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Utilities;

public static class ViewExtensions
{
    public static SKPicture RenderToSKPicture(this View view, int width, int height)
    {
        var rect = SKRect.Create(0, 0, width, height);
        view.Layout(rect);
        
        using var recorder = new SKPictureRecorder();
        using var canvas = recorder.BeginRecording(rect);
        view.Render(canvas, new SKImageInfo(width, height), RenderLayerType.Background);
        
        return recorder.EndRecording();
    }
}
