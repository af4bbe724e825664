/*
 * Applies optional video-player settings to the static platform options while the Avalonia app is
 * built, resolves the FFmpeg directory, and returns the same builder for chaining.
 */
using Pelberia.VideoPlayer.FFME.Avalonia;
using Pelberia.VideoPlayer.FFME.Avalonia.Platform;

namespace Avalonia;

public static class AvaloniaPlatformOptionsExtensions
{
    public static AppBuilder UseAvaloniaVideoPlayer(this AppBuilder builder,
        bool? useCustomDrawOperationRendering = null, int? rendererBitmapBufferLength = null, string ffmpegBaseDir = null)
    {
        if (useCustomDrawOperationRendering != null)
            AvaloniaPlatformOptions.UseCustomDrawOperationRendering = useCustomDrawOperationRendering.Value;

        // A null or non-positive length fails this comparison, so the existing buffer length is
        // kept.
        if (rendererBitmapBufferLength > 0)
            AvaloniaPlatformOptions.RendererBitmapBufferLength = rendererBitmapBufferLength.Value;

        FFMEVideoPlayerAvalonia.EnsureInitialized(ffmpegBaseDir);

        return builder;
    }
}
