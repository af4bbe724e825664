using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Vid.Vmp4Net.Core.Abstractions
{
    /// <summary>
    /// Reads the files of one HLS clip (segments, captions) by their path relative to the clip.
    /// </summary>
    public interface IHlsContext
    {
        /// <summary>
        /// Opens the file from byte <paramref name="position"/>; a null length reads to its end.
        /// </summary>
        Task<Stream> GetFile(string relativePath, long position, long? length, CancellationToken cancellationToken);
    }

    public interface IHlsContextFactory
    {
        IHlsContext CreateContext(string host, string share, string location);

        IHlsContext CreateContext(string m3U8Path);
    }

    /// <summary>One track of an indexed clip, as the MP4 header writer needs it.</summary>
    public interface IVariantSlice
    {
        long Duration { get; }
        int FramesCount { get; }
        long Timescale { get; }
        byte[] ExtraData { get; }

        /// <summary>The track's frames in play order.</summary>
        IEnumerable<Mp4Frame> GetMp4Frames();
    }

    public interface IVideoVariantSlice : IVariantSlice
    {
        long TsDelta { get; }
        int VideoWidth { get; }
        int VideoHeight { get; }
    }

    public interface IAudioVariantSlice : IVariantSlice
    {
        int Channels { get; }
        int SampleRate { get; }
        int SampleSize { get; }
    }
}
