/*
 * Supplies the media engine with OS-specific pieces. On Windows it uses Windows native methods and
 * a wave audio renderer; on every other OS it uses Mac native methods and an OpenAL audio
 * renderer. Video always gets an AvaloniaVideoRenderer.
 */
using Pelberia.VideoPlayer.Audio.OpenAL;
using Pelberia.VideoPlayer.Audio.Wave;
using Pelberia.VideoPlayer.FFME.Core;
using Pelberia.VideoPlayer.FFME.Shared;
using System.Runtime.InteropServices;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class AvaloniaPlatform : IPlatform
{
    public INativeMethods NativeMethods { get; set; }

    public bool IsInDebugMode => false;

    public bool IsInDesignTime => false;

    public AvaloniaPlatform()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            NativeMethods = WinNativeMethods.Instance;
        }
        else
        {
            NativeMethods = MacNativeMethods.Instance;
        }
    }

    public IMediaRenderer CreateRenderer(MediaType mediaType, MediaEngine mediaEngine)
    {
        // Any media type other than Video falls through to an audio renderer.
        if (mediaType == MediaType.Video)
            return new AvaloniaVideoRenderer(mediaEngine);


        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return new AudioRendererWave(mediaEngine);
        }
        return new AudioRendererOpenAL(mediaEngine);
    }

    public void HandleFFmpegLogMessage(MediaLogMessage message)
    {
    }
}
