// Stand-ins of the FFME platform renderers (not in the tree): the stand-in engine decodes nothing,
// so these play no sound and draw no frame; they keep the settings the host gives them.
using System;
using System.Runtime.InteropServices;
using Pelberia.VideoPlayer.FFME;
using Pelberia.VideoPlayer.FFME.Shared;

namespace Pelberia.VideoPlayer.FFME.Shared
{
    /// <summary>What every stand-in renderer does: nothing, on each call of the engine.</summary>
    public abstract class StandInRenderer : IMediaRenderer
    {
        protected StandInRenderer(MediaEngine mediaEngine) => MediaCore = mediaEngine;

        public MediaEngine MediaCore { get; }

        public void Play() { }
        public void Pause() { }
        public void Stop() { }
        public void Seek() { }
        public void Close() { }
        public void Update(TimeSpan clockPosition) { }
    }
}

namespace Pelberia.VideoPlayer.FFME.Avalonia
{
    public class AvaloniaVideoRenderer : StandInRenderer
    {
        public AvaloniaVideoRenderer(MediaEngine mediaEngine) : base(mediaEngine) { }
    }
}

namespace Pelberia.VideoPlayer.Audio.Wave
{
    public class AudioRendererWave : StandInRenderer
    {
        public AudioRendererWave(MediaEngine mediaEngine) : base(mediaEngine) { }

        public double Volume { get; set; } = 1.0;
        public double Balance { get; set; }
        public bool IsMuted { get; set; }
    }
}

namespace Pelberia.VideoPlayer.Audio.OpenAL
{
    public class AudioRendererOpenAL : StandInRenderer
    {
        public AudioRendererOpenAL(MediaEngine mediaEngine) : base(mediaEngine) { }
    }
}

namespace Pelberia.VideoPlayer.FFME.Core
{
    /// <summary>Native memory helpers for Windows (kernel32's loader folder for the FFmpeg libraries).</summary>
    public class WinNativeMethods : INativeMethods
    {
        public static WinNativeMethods Instance { get; } = new WinNativeMethods();

        private WinNativeMethods()
        {
        }

        public unsafe void CopyMemory(IntPtr destination, IntPtr source, uint length)
        {
            if (source == IntPtr.Zero || destination == IntPtr.Zero || length == 0)
                return;
            Buffer.MemoryCopy(source.ToPointer(), destination.ToPointer(), length, length);
        }

        public unsafe void FillMemory(IntPtr destination, uint length, byte fill)
        {
            if (destination == IntPtr.Zero || length == 0)
                return;
            new Span<byte>(destination.ToPointer(), (int)length).Fill(fill);
        }

        public bool SetDllDirectory(string path) => NativeSetDllDirectory(path);

        [DllImport("kernel32", EntryPoint = "SetDllDirectoryW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeSetDllDirectory(string path);
    }
}
