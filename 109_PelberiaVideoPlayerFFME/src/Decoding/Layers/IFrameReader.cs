/*
 * Declares the outcome codes and the contract for a reader that pulls decoded frames per media
 * type and seeks by time. Reads and seeks return a status together with their payload, so callers
 * must check both the status and whether a position came back.
 */
namespace Pelberia.VideoPlayer.FFME.Decoding.Layers
{
    using Primitives;
    using Shared;
    using System;

    internal enum ReadResult
    {
        Ok,
        Failed,
        EndOfStream,
        NeedMorePackets,
        Aborted,
        Continue
    }

    internal enum SeekResult
    {
        Ok,
        Aborted,
        Failed
    }
    /// <summary>
    /// QuickOpenCommand picks Reverse when the speed ratio is negative.
    /// </summary>
    public enum PlaybackDirection
    {
        Forward,
        Reverse
    }

    internal interface IFrameReader : IDisposable
    {
        uint Id { get; set; }

        TimeSpan Duration { get; }

        TimeSpan Position { get; }

        bool IsAtEndOfStream { get; }

        bool HasAudio { get; }

        (ReadResult result, ReaderFrameInfo frameInfo) ReadFrame(MediaType mediaType);

        (SeekResult result, TimeSpan? seekedPosition) Seek(TimeSpan targetPosition);
        (SeekResult result, TimeSpan? seekedPosition) SeekToIframeBefore(TimeSpan targetPosition, TimeSpan? timeCacheLimit = null);

        void WaitForPacketCycle();
    }
}
