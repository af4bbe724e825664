// Stand-in of the FFME engine core's shared contracts (not in the tree): the types the Avalonia
// players of 027 and the engine helpers of 084 name. No media is decoded behind them.
using System;

namespace Pelberia.VideoPlayer.FFME.Shared
{
    public enum MediaType
    {
        None = -1,
        Video = 0,
        Audio = 1,
        Subtitle = 2
    }

    public enum MediaEngineState
    {
        Closed,
        Opening,
        Manual,
        Paused,
        Playing
    }

    public enum MediaLogMessageType
    {
        None = 0,
        Info = 1,
        Debug = 2,
        Trace = 4,
        Error = 8,
        Warning = 16
    }

    public class MediaLogMessage
    {
        public MediaLogMessage(MediaLogMessageType messageType, string message)
        {
            MessageType = messageType;
            Message = message;
        }

        public MediaLogMessageType MessageType { get; }
        public string Message { get; }
    }

    public class MediaOptions
    {
    }

    public class MediaInfo
    {
        public MediaInfo(string mediaSource) => MediaSource = mediaSource;

        public string MediaSource { get; }
    }

    /// <summary>Copies and fills native memory for the engine.</summary>
    public interface INativeMethods
    {
        void CopyMemory(IntPtr destination, IntPtr source, uint length);
        void FillMemory(IntPtr destination, uint length, byte fill);
        bool SetDllDirectory(string path);
    }

    /// <summary>A renderer the platform creates per media type.</summary>
    public interface IMediaRenderer
    {
        void Play();
        void Pause();
        void Stop();
        void Seek();
        void Close();
        void Update(TimeSpan clockPosition);
    }

    /// <summary>The host platform's services for the engine.</summary>
    public interface IPlatform
    {
        INativeMethods NativeMethods { get; }
        bool IsInDebugMode { get; }
        bool IsInDesignTime { get; }
        IMediaRenderer CreateRenderer(MediaType mediaType, MediaEngine mediaEngine);
        void HandleFFmpegLogMessage(MediaLogMessage message);
    }

    /// <summary>The engine's callbacks into its host.</summary>
    public interface IMediaConnector
    {
        void OnBufferingEnded(object sender);
        void OnBufferingStarted(object sender);
        void OnMediaCancelled(object sender, Exception e);
        void OnMediaClosed(object sender);
        void OnMediaEnded(object sender);
        void OnMediaEndedReverse(object sender);
        void OnMediaFailed(object sender, Exception e);
        void OnMediaOpened(object sender);
        void OnMediaOpening(object sender, MediaOptions mediaOptions, MediaInfo mediaInfo);
        void OnMessageLogged(object sender, MediaLogMessage e);
        void OnPositionChanged(object sender, TimeSpan position);
        void OnPropertyChanged(object sender, string propertyName);
        void OnSeekingEnded(object sender);
        void OnSeekingStarted(object sender);
    }
}
