// Stand-in of the FFME engine core (MediaEngine, not in the tree): it opens no media. Open reports
// the media as failed through the host's connector and the MediaFailed event, and nothing plays.
using System;
using System.Collections.Generic;
using Pelberia.VideoPlayer.FFME.Shared;

namespace Pelberia.VideoPlayer.FFME
{
    /// <summary>The element that hosts an engine's video output on a UI platform.</summary>
    public interface IMediaControl : IDisposable
    {
        object Control { get; }
        bool HasAudio { get; }
        bool LowPriorityRendering { get; set; }
        void UpdateFrame(double FPS);
        void Dispatch(Action action);
        void Run(Action action);
        void Hide();
        void Show();
        event Action<double, double, double, double> VideoLayoutChanged;
    }

    public class MediaEngine : IDisposable
    {
        private readonly Dictionary<MediaType, IMediaRenderer> _renderers = new Dictionary<MediaType, IMediaRenderer>();
        private double _volume = 1.0;
        private double _balance;
        private bool _isMuted;

        public static IPlatform Platform { get; private set; }

        public static string FFmpegDirectory { get; set; }

        public static bool UseSemaphoreWorkerThreadBlocking { get; set; }

        /// <summary>Registers the host platform; the first call wins.</summary>
        public static void Initialize(IPlatform platform)
        {
            if (Platform == null)
                Platform = platform;
        }

        public MediaEngine(IMediaControl parent, IMediaConnector connector)
        {
            Parent = parent;
            Connector = connector;
        }

        public IMediaControl Parent { get; }

        public IMediaConnector Connector { get; }

        public MediaEngineState State { get; private set; } = MediaEngineState.Closed;

        public bool IsOpening => State == MediaEngineState.Opening;

        public bool IsOpen => false;

        public bool IsPlaying => false;

        public bool HasAudio => false;

        public bool HasVideo => false;

        public double Volume
        {
            get => _volume;
            set { _volume = value; Connector?.OnPropertyChanged(this, nameof(Volume)); }
        }

        public double Balance
        {
            get => _balance;
            set { _balance = value; Connector?.OnPropertyChanged(this, nameof(Balance)); }
        }

        public bool IsMuted
        {
            get => _isMuted;
            set { _isMuted = value; Connector?.OnPropertyChanged(this, nameof(IsMuted)); }
        }

        public event Action<MediaEngine> MediaOpened;

        public event Action<MediaEngine, Exception> MediaFailed;

        public event Action<MediaEngine, Exception> MediaCancelled;

        /// <summary>The renderer of a media type, created by the platform on first use.</summary>
        public IMediaRenderer RetrieveRenderer(MediaType mediaType)
        {
            if (!_renderers.TryGetValue(mediaType, out var renderer) && Platform != null)
            {
                renderer = Platform.CreateRenderer(mediaType, this);
                _renderers[mediaType] = renderer;
            }
            return renderer;
        }

        public void Dispose()
        {
            State = MediaEngineState.Closed;
            foreach (var renderer in _renderers.Values)
                renderer?.Close();
        }
    }
}
