/*
 * Static rendering switches; the buffer length is read per bitmap at construction.
 */
namespace Pelberia.VideoPlayer.FFME.Avalonia.Platform;

internal class AvaloniaPlatformOptions
{
    public static bool UseCustomDrawOperationRendering { get; set; } = true;
    public static int RendererBitmapBufferLength { get; set; } = 1;
}
