/*
 * Single-element player, and also where the FFmpeg directory is resolved. EnsureInitialized sets
 * MediaEngine.FFmpegDirectory: with no directory given it uses a vidsdk folder beside the entry
 * assembly, a relative path is joined to that assembly's folder, and a rooted path is used as is.
 * Each call overwrites the previous value. The constructor passes one AvaloniaMediaElement to the
 * base and exposes it as Control.
 */
using Avalonia.Controls;
using Pelberia.VideoPlayer.Caching;
using Pelberia.VideoPlayer.FFME.Core;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class FFMEVideoPlayerAvalonia : FFMEVideoPlayer<AvaloniaMediaElement>
{
    static FFMEVideoPlayerAvalonia()
    {
        FFMEVideoPlayerAvalonia.EnsureInitialized(null);
    }

    internal static void EnsureInitialized(string ffmpegBaseDir = null)
    {
        string location = Assembly.GetEntryAssembly().Location;

        if (string.IsNullOrEmpty(ffmpegBaseDir))
            MediaEngine.FFmpegDirectory = Path.Combine(Path.GetDirectoryName(location), "vidsdk");
        else
        {
            // Example: a relative "libs/ffmpeg" becomes the entry assembly's folder combined with
            // libs/ffmpeg.
            if (!Path.IsPathRooted(ffmpegBaseDir))
                MediaEngine.FFmpegDirectory = Path.Combine(Path.GetDirectoryName(location), ffmpegBaseDir);
            else
                MediaEngine.FFmpegDirectory = ffmpegBaseDir;
        }
    }

    public object Control { get; }

    public FFMEVideoPlayerAvalonia(bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null) :
        base("FFMEVideoPlayerAvalonia", new AvaloniaMediaElement(), new HLSCache(), new HLSProxy(), automaticLogging, hlsCaching, cacheFolder, downloadFolder)
    {
        // On macOS this switches on semaphore-based worker blocking; the setting is static, so it
        // applies to every engine, not only this player's.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            MediaEngine.UseSemaphoreWorkerThreadBlocking = true;
        }

        this.Control = this.MediaElement;
    }
}
