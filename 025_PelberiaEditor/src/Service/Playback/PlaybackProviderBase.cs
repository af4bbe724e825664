/*
 * Base class for playback providers that turn one kind of playback content into a player-ready
 * item of type TContentItem. Use follows a fixed order: Init supplies the player, and CanHandle
 * checks the content's runtime type. TrySetPlayback runs the subclass's TrySetPlaybackInternal and
 * keeps the content and item only on success, and Load then passes the item to LoadInternal.
 * Position, rate, duration and seeking read or drive the player given to Init, so none of them
 * work before Init is called. Subclasses report progress through SendStatusUpdate, which raises
 * StatusUpdate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Service.Playback
{
    public abstract class PlaybackProviderBase<TContentItem, TSourceType> : IPlaybackProviderInit, IPlaybackProvider<TSourceType>
        where TContentItem : class
        where TSourceType : class, IPlaybackContent
    {
        private ILogger _logger;
        public abstract MediaLocationType LocationType { get; }
        public abstract FormalMediaSourceType SourceType { get; }

        protected abstract Task<Tuple<bool, TContentItem>> TrySetPlaybackInternal(TSourceType content, PlaybackConfiguration configuration, CancellationToken cancellation);

        protected abstract Task LoadInternal(TContentItem data, CancellationToken cancellation);

        public virtual double PlaybackRate => Player.PlaybackRate;

        protected IVideoPlayerControl Player { get; private set; }

        protected TContentItem ContentItem { get; private set; }

        public TSourceType Content { get; private set; }

        IPlaybackContent IPlaybackProviderBase.Content => Content;

        public virtual double Position => Player.Position;

        public event Action<string, string> StatusUpdate;

        public bool CanHandle(IPlaybackContent source)
        {
            // Checks the runtime type, so types derived from TSourceType, or implementing it, are
            // accepted.
            return typeof(TSourceType).IsAssignableFrom(source.GetType());
        }

        public async Task<Tuple<bool, object>> TrySetPlayback(IPlaybackContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
            // Content that is not a TSourceType arrives as null at the typed overload.
            return await TrySetPlayback(content as TSourceType, configuration, cancellation);
        }

        public async Task<Tuple<bool, object>> TrySetPlayback(TSourceType content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
            // Cleared first so that a failed attempt never leaves the content and item from an
            // earlier success.
            Content = default;
            ContentItem = default;

            var result = await TrySetPlaybackInternal(content, configuration, cancellation);
            if (result.Item1)
            {
                Content = content;
                ContentItem = result.Item2;
            }

            return new Tuple<bool, object>(result.Item1, result.Item2);
        }

        public Task Load(object data, CancellationToken cancellation)
        {
            // data must be the item from the latest TrySetPlayback; an object of any other type
            // throws InvalidCastException.
            return LoadInternal((TContentItem)data, cancellation);
        }

        /// <summary>
        /// Each provider has its own Features instance, created at construction.
        /// </summary>
        public PlaybackFeatures Features { get; } = new();

        protected ILogger Logger => _logger ??= Log.ForContext(GetType());

        public virtual void Init(IVideoPlayerControl player)
        {
            Player = player;
        }

        public virtual TimeSpan GetRealDuration()
        {
            // Player.Duration is in milliseconds. Zero, negative, NaN and values too large for a
            // TimeSpan give TimeSpan.Zero, which the bridge reports as a duration of 0.
            if (Player.Duration > 0 && Player.Duration < TimeSpan.MaxValue.TotalMilliseconds)
                return TimeSpan.FromMilliseconds(Player.Duration);

            return TimeSpan.Zero;
        }

        public virtual TimeSpan GetAbsoluteDuration()
        {
            if (Player.AbsoluteDuration > 0 && Player.AbsoluteDuration < TimeSpan.MaxValue.TotalMilliseconds)
                return TimeSpan.FromMilliseconds(Player.AbsoluteDuration);

            return TimeSpan.Zero;
        }

        public virtual void ScrubTo(double position)
        {
            SetPosition(position);
        }

        /// <summary>
        /// Seeking and scrubbing both move the player to the position, and subclasses can override
        /// either to tell them apart.
        /// </summary>
        public virtual void SeekTo(double position)
        {
            SetPosition(position);
        }

        protected void SendStatusUpdate(string infoMsg, string detailedMsg)
        {
            StatusUpdate?.Invoke(infoMsg, detailedMsg);
        }

        private void SetPosition(double position)
        {
            Player.SeekTo(position);
        }

        protected void UpdateStartLate<TItem>(TItem item, TimeSpan? startLatePosition)
            where TItem : PlaylistItem
        {
            // A zero start-late position leaves the item untouched. A null one clears
            // StartLatePosition without changing InitialPosition.
            if (startLatePosition == TimeSpan.Zero) return;

            item.StartLatePosition = startLatePosition;
            // InitialPosition is raised to at least the start-late position, with a null
            // InitialPosition counting as zero. For example, against 30 s, an InitialPosition of
            // 10 s becomes 30 s, null becomes 30 s, and 45 s stays.
            if (item.StartLatePosition != null && (item.InitialPosition ?? TimeSpan.Zero) < item.StartLatePosition)
                item.InitialPosition = item.StartLatePosition;
        }
    }
}
