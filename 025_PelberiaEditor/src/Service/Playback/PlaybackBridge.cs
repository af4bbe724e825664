/*
 * Loads playback content into one video player by trying providers from a factory in a fixed
 * priority order and keeping the one that works. LoadAsync runs one load at a time under a
 * semaphore. For each priority it asks the factory for a provider, checks that the provider can
 * handle the content, initializes it with the player, asks it to set playback and then loads the
 * result. A provider that succeeds is only remembered as last tried, and it becomes the current
 * provider when the player raises MediaOpened, which raises a features-changed event. Position,
 * duration, skip, scrub and seek calls go to the current provider, and they do nothing or return
 * zero while there is none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;

namespace Pelberia.Editor.Service.Playback
{
    public class PlaybackBridge : IPlaybackBridge
    {
        private readonly IEventManager EventManager;
        private readonly IVideoPlayerControl Player;
        private ILogger _logger;

        private MediaState _statePriorPause;

        #region Providers

        /// <summary>
        /// Set after a provider accepts content and before it loads, so the MediaOpened handler can
        /// promote it; cleared on any failure and by Close.
        /// </summary>
        private IPlaybackProviderBase _lastTriedProvider;
        private IPlaybackProviderBase _currentProvider;
        private readonly IPlaybackProviderFactory ProviderFactory;

        protected ILogger Logger => _logger ??= Log.ForContext(GetType());

        protected IPlaybackProviderBase CurrentProvider
        {
            get => _currentProvider;
            // Assigning the same provider again raises nothing. A change publishes the new
            // provider's Features and refreshes the real duration of content that needs it.
            private set
            {
                if (_currentProvider != value)
                {
                    _currentProvider = value;
                    OnProviderChanged(Features);
                }
            }
        }

        public IPlaybackContent Content => CurrentProvider?.Content;

        public PlaybackFeatures Features => CurrentProvider == null ? PlaybackFeatures.Default : CurrentProvider.Features;

        #endregion

        /// <summary>
        /// Binary semaphore: a second LoadAsync waits until the first has finished trying all
        /// providers.
        /// </summary>
        private readonly SemaphoreSlim _loadMediaLock = new(1, 1);

        private PlaybackBridge(IEventManager eventManager, IVideoPlayerControl player, IPlaybackProviderFactory providerFactory)
        {
            EventManager = eventManager;
            Player = player;
            // This handler is the only place that assigns CurrentProvider through its setter, and
            // it copies whatever _lastTriedProvider holds at the moment the media opens.
            Player.MediaOpened += () =>
            {
                CurrentProvider = _lastTriedProvider;
            };

            ProviderFactory = providerFactory;
        }

        /// <summary>
        /// Builds the provider factory from the asset locator, the HTTP client builder and the
        /// online service.
        /// </summary>
        public PlaybackBridge(IEventManager eventManager, IVideoPlayerControl player, IHyperManagerService assetLocator, IHttpClientBuilder httpClientBuilder, IOnline online)
            : this(eventManager, player, new PlaybackProviderFactory(assetLocator, httpClientBuilder, online))
        {
        }

        /// <summary>
        /// Stream media is preferred over resources, and local over remote for each kind.
        /// </summary>
        protected virtual IEnumerable<PlaybackSource> GetPriorities()
        {
            yield return new PlaybackSource(FormalMediaSourceType.Stream, MediaLocationType.Local);
            yield return new PlaybackSource(FormalMediaSourceType.Stream, MediaLocationType.Remote);
            yield return new PlaybackSource(FormalMediaSourceType.Resource, MediaLocationType.Local);
            yield return new PlaybackSource(FormalMediaSourceType.Resource, MediaLocationType.Remote);
        }

        protected virtual void OnProviderChanged(PlaybackFeatures features)
        {
            EventManager.Raise<PlaybackFeaturesChangedEvent, PlaybackFeaturesEventArgs>(new PlaybackFeaturesEventArgs(features));

            TryUpdateRealDuration(Content);
        }

        protected virtual void OnStatusUpdate(string infoMsg, string detailedMsg = null)
        {
            EventManager.GetEvent<StatusInfoEvent>().Publish(new StatusInfoEventArgs {InfoMessage = infoMsg, DetailedMessage = detailedMsg});
        }

        public double Position => CurrentProvider?.Position ?? 0;

        public double Duration => CurrentProvider?.GetRealDuration().TotalMilliseconds ?? 0;

        public double AbsoluteDuration => CurrentProvider?.GetAbsoluteDuration().TotalMilliseconds ?? 0;

        public virtual async Task LoadAsync(IPlaybackContent mediaContent, PlaybackConfiguration configuration, CancellationToken cancellation = default)
        {
            ArgumentNullException.ThrowIfNull(mediaContent);

            // The wait is cancellable. If it is cancelled here, the exception is thrown before the
            // try block, so the semaphore is not released for a slot that was never taken.
            await _loadMediaLock.WaitAsync(cancellation).ConfigureAwait(false);

            try
            {
                var handled = false;
                // The first provider that handles the content and loads without error ends the
                // loop. Cancellation or an exception from one provider is logged, and the next
                // priority is tried.
                foreach (var priority in GetPriorities())
                {
                    var provider = ProviderFactory.TryGetProvider(priority.Type, priority.Location);
                    if (provider == null)
                        continue;

                    if (!provider.CanHandle(mediaContent))
                        continue;

                    try
                    {
                        cancellation.ThrowIfCancellationRequested();

                        var initableProvider = provider as IPlaybackProviderInit;
                        initableProvider.Init(Player);
                        // Status messages from the provider are forwarded as StatusInfoEvent
                        // publications.
                        initableProvider.StatusUpdate += (ms, md) => OnStatusUpdate(ms, md);

                        var result = await initableProvider.TrySetPlayback(mediaContent, configuration, cancellation).ConfigureAwait(false);
                        // A provider that declines the content is not an error; the next priority
                        // is tried.
                        if (!result.Item1)
                            continue;

                        // Stored before Load, so a MediaOpened raised while loading promotes this
                        // provider.
                        _lastTriedProvider = provider;

                        Logger.Information("Playback started from {Source} {Location} {@Features}", provider.SourceType, provider.LocationType, provider.Features);

                        await provider.Load(result.Item2, cancellation).ConfigureAwait(false);

                        // Has effect only if CurrentProvider is already set, that is, if
                        // MediaOpened fired during Load; otherwise the later provider change does
                        // the update.
                        TryUpdateRealDuration(mediaContent);

                        handled = true;
                        break;
                    }
                    catch (OperationCanceledException)
                    {
                        Logger.Information("Playback cancelled for {MediaContentTitle}", mediaContent.Title);
                        _lastTriedProvider = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Playback start failed");
                        _lastTriedProvider = null;
                    }
                }

                if (!handled)
                {
                    // No status message is shown when the load ended because of cancellation, but
                    // the player is still closed.
                    if (!cancellation.IsCancellationRequested)
                        OnStatusUpdate($"Cannot load media for '{mediaContent.Title}'");

                    await Close();
                }
            }
            finally
            {
                _loadMediaLock.Release();
            }
        }

        /// <summary>
        /// Writes the current duration, in whole milliseconds, back into content that reports range
        /// playback as unsupported; for example, 90500.7 ms becomes 90500.
        /// </summary>
        private void TryUpdateRealDuration(IPlaybackContent mediaContent)
        {
            if (mediaContent is IPlaybackRangeNotSupported rangeNotSupported && CurrentProvider != null)
                rangeNotSupported.RealDuration = (ulong)Duration;
        }

        public void SkipByMilliseconds(double offset)
        {
            if (CurrentProvider == null)
                return;

            // Example: position 5000 with offset -8000 gives -3000, clamped to 0. Position 58000
            // with offset 5000 against a 60000 duration gives 63000, clamped to 60000. A zero
            // duration, reported when the player's duration is unknown, clamps every skip to 0.
            var position = CurrentProvider.Position + offset;

            var duration = CurrentProvider.GetRealDuration().TotalMilliseconds;

            position = Math.Max(0, position);
            position = Math.Min(duration, position);

            SeekTo(position);
        }

        public void SkipByFrames(int offset)
        {
            // Frame stepping and frame scrubbing happen only if the current provider supports
            // frame navigation; otherwise the call is ignored.
            if (CurrentProvider is IPlaybackFrameNavigationProvider frameProvider)
                frameProvider.SkipFrame(offset);
        }

        public void ScrubByFrames(int offset)
        {
            if (CurrentProvider is IPlaybackFrameNavigationProvider frameProvider)
                frameProvider.ScrubFrame(offset);
        }

        public void ScrubTo(double position)
        {
            // Scrubbing and seeking both need a provider implementing IPlaybackScrubProvider, and
            // SkipByMilliseconds also goes through SeekTo.
            if (CurrentProvider is IPlaybackScrubProvider scrubProvider)
                scrubProvider.ScrubTo(position);
        }

        public void SeekTo(double position)
        {
            if (CurrentProvider is IPlaybackScrubProvider scrubProvider)
                scrubProvider.SeekTo(position);
        }

        public Task Close()
        {
            // The field is cleared directly, bypassing the setter, so closing raises no
            // features-changed event.
            if (CurrentProvider != null)
                _currentProvider = null;
            _lastTriedProvider = null;

            return Player.Close();
        }

        /// <summary>
        /// Read straight from the player, so it answers even with no current provider.
        /// </summary>
        public double GetAbsolutePosition() => Player.AbsolutePosition;
    }
}
