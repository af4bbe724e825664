/*
 * Presents a factory-built two-angle video player through Avalonia controls: a Decorator host that
 * sits in the layout, and a black Border holding a SideBySidePlayerControl that floats in an
 * AdornerLayer found above the host. InitUIControls must run first; it builds both controls, hooks
 * visual-tree attach and detach, follows IsFullScreen and mounts the player view. Attaching the
 * host locates the adorner layer and queues the Border into it. Full-screen changes decide whether
 * the Border tracks the host's bounds. CreateVideoPlayer and DisposeVideoPlayer rebuild and tear
 * down the view around each player instance, and the status, count and control queries read the
 * current player, returning null, zero or empty when there is none.
 */
using System;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;

using ReactiveUI;

using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.Localization;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;
using Pelberia.Common.Security;
using Pelberia.Controls;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class SideBySidePlayerVideoPlayerFacade : SideBySideVideoPlayerBase, IUIMultiAngleVideoPlayerFacade
    {
        #region Constants

        private const bool _useAdorner = true;

        #endregion

        #region Fields
        private bool _uiControlsInitialized = false;
        private AdornerLayer _adornerLayer = null;

        private SideBySidePlayerControl _fullScreenPlayerView = null;

        // Instance of factory-created player implementing IFFMEMultiAngleVideoPlayer
        private IFFMEMultiAngleVideoPlayer _sideBySideVideoPlayer = null;

        #endregion

        #region Constructor

        public SideBySidePlayerVideoPlayerFacade(IVideoConfigurationProvider configuration, IAuthenticationService authenticationService, IVideoLocalizationService localizationService, IFFMEVideoPlayerFactory videoPlayerFactory)
            : base(configuration, authenticationService, localizationService, videoPlayerFactory)
        {
        }

        #endregion

        #region Properties

        public Decorator VideoHost { get; private set; }
        public Border Adorner { get; private set; }

        #endregion

        #region Implementation of IUIMultiAngleVideoPlayerFacade

        public void InitUIControls()
        {
            // Repeat calls return here, so the handlers and the IsFullScreen subscription are
            // added only once.
            if (_uiControlsInitialized)
                return;

            VideoHost = new Decorator();
            Adorner = new Border()
            {
                Background = Brushes.Black,
            };

            VideoHost.AttachedToVisualTree += VideoHost_AttachedToVisualTree;
            VideoHost.DetachedFromVisualTree += VideoHost_DetachedFromVisualTree;

            // WhenAnyValue also delivers the current value on subscribe, so OnFullScreenChanged
            // runs at once while _adornerLayer is still null and its AdornerLayerEx branches are
            // skipped.
            this
                .WhenAnyValue(x => x.IsFullScreen)
                .Subscribe(OnFullScreenChanged);

            _fullScreenPlayerView = new SideBySidePlayerControl();
            AttachSideBySideChromeToHost();

            _fullScreenPlayerView.Init(State);

            // The flag is set last; Detach and Refresh test it because VideoHost and Adorner are
            // null until this point.
            _uiControlsInitialized = true;
        }

        /// <summary>
        /// Mounts the full-screen player control in the adorner and an empty panel in the video host.
        /// </summary>
        private void AttachSideBySideChromeToHost()
        {
            Adorner.Child = _fullScreenPlayerView;

            // The host gets only an empty Panel; the visible player view lives in the adorner.
            var quadSurfaceHost = new Panel();

            VideoHost.Child = quadSurfaceHost;
        }

        /// <summary>
        /// Removes the UI controls from the video host and the adorner.
        /// </summary>
        private void DetachSideBySideChromeFromHost()
        {
            if (!_uiControlsInitialized)
                return;

            VideoHost.Child = null;
            Adorner.Child = null;
            // The view is disposed and cleared, so RefreshSideBySideChromeAfterVideoPlayerCreated
            // must build a new one.
            _fullScreenPlayerView?.Dispose();
            _fullScreenPlayerView = null;
        }

        /// <summary>
        /// Re-applies the UI controls after a new video player has been created.
        /// </summary>
        private void RefreshSideBySideChromeAfterVideoPlayerCreated()
        {
            if (!_uiControlsInitialized)
                return;

            // A null view here means DisposeVideoPlayer ran earlier, so a fresh control replaces
            // the disposed one.
            if (_fullScreenPlayerView == null)
                _fullScreenPlayerView = new SideBySidePlayerControl();

            AttachSideBySideChromeToHost();
            _fullScreenPlayerView.Init(State);
        }

        private void OnFullScreenChanged(bool fullScreen)
        {
            if (fullScreen)
            {
                // Clearing the adorned element stops the layer from positioning the Border over
                // the host while in full screen.
                AdornerLayer.SetAdornedElement(Adorner, null);

                if (_adornerLayer is AdornerLayerEx adornerLayerEx)
                    adornerLayerEx.UseDefaultArrange = false;

                // Clip and render transform are cleared and the origin centred, so nothing set
                // while windowed carries into full screen.
                Adorner.Clip = null;
                Adorner.RenderTransformOrigin = RelativePoint.Center;
                Adorner.RenderTransform = null;
            }
            else
            {
                // With VideoHost as the adorned element, the layer places the Border over the
                // host's bounds again.
                AdornerLayer.SetAdornedElement(Adorner, VideoHost);

                if (_adornerLayer is AdornerLayerEx adornerLayerEx)
                    adornerLayerEx.UseDefaultArrange = true;
            }

            // Both controls are invalidated so layout runs again with the new arrangement.
            Adorner.InvalidateMeasure();
            VideoHost.InvalidateMeasure();
        }

        private AdornerLayer GetAdornerLayer(Control control)
        {
            // First throws if no ancestor has this name, or if that ancestor has no AdornerLayer
            // child, so the host must sit under such a control.
            var adornerManager = control
                .GetVisualAncestors()
                .OfType<Control>()
                .First(c => c.Name == "FullScreenVideoAdornerManager");

            return adornerManager.GetVisualChildren()
                .OfType<AdornerLayer>()
                .First();
        }

        private void VideoHost_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // The layer is looked up again on every attach, so moving the host to another tree
            // picks up that tree's layer.
            _adornerLayer = GetAdornerLayer(VideoHost);

            if (_adornerLayer is AdornerLayerEx adornerLayerEx)
                adornerLayerEx.UseDefaultArrange = true;

            if (!_adornerLayer.Children.Contains(Adorner))
            {
                // The add is queued on the UI thread, so the check is repeated when it runs in
                // case an earlier queued call already added the Border.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (!_adornerLayer.Children.Contains(Adorner))
                        _adornerLayer.Children.Add(Adorner);
                });
            }
        }

        private void VideoHost_DetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // The null check covers a detach that happens before any attach has found a layer.
            _adornerLayer?.Children.Remove(Adorner);
        }

        #endregion

        #region Implementation of ISideBySideVideoPlayer

        /// <inheritdoc />
        public override bool IsSideBySideMode => true;

        #endregion

        #region Implementation of ISingleAngleVideoPlayer

        /// <summary>
        /// Gets the URI of the currently playing asset.
        /// </summary>
        public string CurrentAssetUri { get; }

        /// <summary>
        /// Gets the position of the currently playing asset.
        /// </summary>
        public TimeSpan CurrentAssetPosition { get; }

        #endregion

        protected internal override void CreateVideoPlayer(string cacheFolder)
        {
            // Use the factory to create the multi-angle player with two angle players
            var videoPlayer = _videoPlayerFactory.CreateMultiAnglePlayer(true, true, 2, cacheFolder, null);

            // Configure playback behavior
            videoPlayer.LowPriorityRendering = true;
            // The new player takes the facade's current mute and volume values.
            videoPlayer.IsMuted = IsMuted;
            videoPlayer.Volume = Volume;
            videoPlayer.AutoLoadNextItem = false;
            // The lambda reads AccessToken each time it is called, so the player gets the token
            // current at that moment.
            videoPlayer.RetrieveAuthenticationToken = () => AuthenticationService.AccessToken;

            // Both the base field and the local multi-angle reference are assigned before
            // InitVideoPlayer runs.
            _player = videoPlayer;

            _sideBySideVideoPlayer = videoPlayer;

            InitVideoPlayer();

            // Rebuilds the view for the new player; before InitUIControls it does nothing.
            RefreshSideBySideChromeAfterVideoPlayerCreated();
        }

        protected internal override void DisposeVideoPlayer()
        {
            // The view is detached and disposed before the base class disposes the player.
            DetachSideBySideChromeFromHost();

            _sideBySideVideoPlayer = null;

            base.DisposeVideoPlayer();
        }

        protected internal override Pelberia.VideoPlayer.Core.CachedSegmentsStatus GetCachedStatus()
        {
            // Returns null when no player exists.
            return _sideBySideVideoPlayer?.GetCachedStatus();
        }

        protected internal override int GetAnglePlayersCount()
        {
            // Yields 0 when there is no player or it returns no control list.
            return _sideBySideVideoPlayer?.GetPlayerControls()?.Count ?? 0;
        }

        protected internal override System.Collections.Generic.IEnumerable<object> GetPlayerControls()
        {
            return _sideBySideVideoPlayer?.GetPlayerControls() ?? Enumerable.Empty<object>();
        }
    }
}
