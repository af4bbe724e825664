/*
 * Hosts a multi-angle video player in an Avalonia UI. InitUIControls builds a Decorator host, a
 * black Border adorner and a MultiVideoPlayerControl. When the host joins the visual tree, the
 * adorner is added to an AdornerLayer found under an ancestor named
 * "FullScreenVideoAdornerManager", and the control is shown inside that adorner. Full-screen
 * changes either link the adorner to the host or free it from the host's bounds. CreateVideoPlayer
 * builds the player through the factory and then rebuilds the chrome if the UI exists, while
 * DisposeVideoPlayer tears the chrome down before the base disposal.
 */
using System.Linq.Expressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.Localization;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Security;
using Pelberia.Controls;
using Pelberia.VideoPlayer.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public class MultiAnglesVideoPlayerFacade : MultiAnglesVideoPlayerBase, IUIMultiAngleVideoPlayerFacade
{
    /// <summary>
    /// Makes InitUIControls run once, and lets Detach and Refresh do nothing before the controls
    /// exist.
    /// </summary>
    private bool _uiControlsInitialized = false;

    private AdornerLayer _adornerLayer;

    private MultiVideoPlayerControl _multiVideoPlayer;
    private IFFMEMultiAngleVideoPlayer _multiAnglePlayer;

    public MultiAnglesVideoPlayerFacade(IVideoConfigurationProvider configuration,
        IAuthenticationService authenticationService,
        IVideoLocalizationService localizationService,
        IFFMEVideoPlayerFactory videoPlayerFactory) :
        base(configuration, authenticationService, localizationService, videoPlayerFactory)
    {

    }

    /// <summary>
    /// Never changed in this class, so the adorner path is the one taken: the control lives in the
    /// adorner and VideoHost only holds a placeholder.
    /// </summary>
    private bool _useAdorner = true;

    public Decorator VideoHost { get; private set; }
    public Border Adorner { get; private set; }

    public void InitUIControls()
    {
        if (_uiControlsInitialized) { return; }

        VideoHost = new Decorator();
        Adorner = new Border { Background = Brushes.Black };
        _multiVideoPlayer = new MultiVideoPlayerControl();

        VideoHost.PointerPressed += VideoHost_PointerPressed;
        // Both elements share one handler, so a press toggles playback whether it lands on the
        // host or on the adorner drawn over it.
        Adorner.PointerPressed += VideoHost_PointerPressed;

        if (_useAdorner)
        {
            VideoHost.AttachedToVisualTree += VideoHost_AttachedToVisualTree;
            VideoHost.DetachedFromVisualTree += VideoHost_DetachedFromVisualTree;
            // WhenAnyValue emits the current value on subscription, so OnFullScreenChanged runs
            // once at once and then on each change of IsFullScreen.
            this.WhenAnyValue(x => x.IsFullScreen)
                .Subscribe(a => OnFullScreenChanged(a));
        }

        AttachMultiAngleChromeToHost();

        // Init runs after the control is mounted and receives the shared State.
        _multiVideoPlayer.Init(State);

        _uiControlsInitialized = true;
    }

    /// <summary>
    /// Mounts the transport chrome under the active decorator host. When an adorner is in use, the host stays
    /// empty and the controls live in the adorner child; otherwise they fill the host directly.
    /// </summary>
    private void AttachMultiAngleChromeToHost()
    {
        if (_useAdorner)
        {
            Adorner.Child = _multiVideoPlayer;
            VideoHost.Child = new Panel();
        }
        else
        {
            VideoHost.Child = _multiVideoPlayer;
        }
    }

    private void DetachMultiAngleChromeFromHost()
    {
        if (!_uiControlsInitialized) { return; }

        VideoHost.Child = null;
        Adorner.Child = null;
        // The control is disposed, not only unmounted, and the field is nulled so a later refresh
        // builds a new one.
        _multiVideoPlayer?.Dispose();
        _multiVideoPlayer = null;
    }

    private void RefreshMultiAngleChromeAfterVideoPlayerCreated()
    {
        if (!_uiControlsInitialized) { return; }

        // After a detach the field is null and a new control is created; otherwise the existing
        // control is remounted and initialized again.
        _multiVideoPlayer ??= new MultiVideoPlayerControl();
        AttachMultiAngleChromeToHost();
        _multiVideoPlayer.Init(State);
    }

    private void VideoHost_PointerPressed(object sender, global::Avalonia.Input.PointerPressedEventArgs e)
    {
        // Presses that a child already handled are ignored, and marking this one handled keeps
        // ancestors from reacting to it too.
        if (!e.Handled)
        {
            TogglePlayPause();
            e.Handled = true;
        }
    }

    private void OnFullScreenChanged(bool fullScreen)
    {
        if (fullScreen)
        {
            // Unlinking the adorner from VideoHost and turning off default arrange on
            // AdornerLayerEx stops it from being sized to the host; its clip and render transform
            // are also cleared.
            AdornerLayer.SetAdornedElement(Adorner, null);
            if (_adornerLayer is AdornerLayerEx a)
                a.UseDefaultArrange = false;
            Adorner.Clip = null;
            Adorner.RenderTransformOrigin = RelativePoint.Center;
            Adorner.RenderTransform = null;
        }
        else
        {
            // Relinking makes the adorner layer place the adorner over VideoHost's bounds again.
            AdornerLayer.SetAdornedElement(Adorner, VideoHost);
            if (_adornerLayer is AdornerLayerEx a)
                a.UseDefaultArrange = true;
        }

        // Both elements are remeasured so the new arrangement takes effect.
        Adorner.InvalidateMeasure();
        VideoHost.InvalidateMeasure();
    }

    private AdornerLayer GetAdornerLayer(Control control)
    {
        // First throws if no such ancestor or no AdornerLayer child exists, so the host must sit
        // under that named control.
        Visual x = control.GetVisualAncestors()
                                        .OfType<Control>()
                                        .First(c => c.Name == "FullScreenVideoAdornerManager");
        return x.GetVisualChildren().OfType<AdornerLayer>().First();
    }

    private void VideoHost_AttachedToVisualTree(object sender, global::Avalonia.VisualTreeAttachmentEventArgs e)
    {
        _adornerLayer = GetAdornerLayer(VideoHost);
        if (_adornerLayer is AdornerLayerEx a)
            a.UseDefaultArrange = true;
        // The add is posted to the UI dispatcher, so the check is repeated inside the callback in
        // case an earlier posted add already ran.
        if (!_adornerLayer.Children.Contains(Adorner))
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (!_adornerLayer.Children.Contains(Adorner))
                    _adornerLayer.Children.Add(Adorner);
            });
        };
    }

    /// <summary>
    /// Removes the adorner so it does not stay in the layer after the host has left the tree.
    /// </summary>
    private void VideoHost_DetachedFromVisualTree(object sender, global::Avalonia.VisualTreeAttachmentEventArgs e)
    {
        (_adornerLayer as Panel)?.Children.Remove(Adorner);
    }

    protected internal override void CreateVideoPlayer(string cacheFolder)
    {
        var player = _videoPlayerFactory.CreateMultiAnglePlayer(true, true, 4, cacheFolder, null);
        player.LowPriorityRendering = true;
        // The new player takes the facade's current mute and volume settings.
        player.IsMuted = IsMuted;
        player.Volume = Volume;
        // A delegate is used, so AccessToken is read each time the token is needed rather than
        // once here.
        player.RetrieveAuthenticationToken = () => AuthenticationService.AccessToken;
        // The base field and the typed multi-angle field point to the same player.
        _player = player;
        _multiAnglePlayer = player;

        InitVideoPlayer();
        // Runs after InitVideoPlayer, and only after InitUIControls has run.
        RefreshMultiAngleChromeAfterVideoPlayerCreated();
    }

    protected internal override void DisposeVideoPlayer()
    {
        // The chrome is detached and disposed before the base releases the player.
        DetachMultiAngleChromeFromHost();
        _multiAnglePlayer = null;

        base.DisposeVideoPlayer();
    }

    protected internal override CachedSegmentsStatus GetCachedStatus()
    {
        // Null when no player has been created.
        return _multiAnglePlayer?.GetCachedStatus();
    }

    /// <summary>
    /// Counts the controls per angle, giving 0 when there is no player or no control list.
    /// </summary>
    protected internal override int GetAnglePlayersCount() => _multiAnglePlayer?.GetPlayerControls()?.Count ?? 0;

    protected internal override IEnumerable<object> GetPlayerControls() => 
        _multiAnglePlayer?.GetPlayerControls() ?? Array.Empty<object>();

    #region IUIMultiAngleVideoPlayerFacade

    public void LoadVideoAssets(ILoadableCollectionEx<NamedModel<VideoAssetType>> videoAssetTypes)
    {
    }

    public void LoadPrerolls(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls)
    {
    }

    public void LoadPrerollsPerPlayer(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls, int playerPos)
    {
    }

    public void UpdateLocalizedTerms()
    {
        base.UpdateLocalizedTerms();
    }

    public void SetCurrentAngleAndStartVideoBeforeInPoint(string angleName, TimeSpan selectedStartVideoBeforeInPoint)
    {
    }

    public IObservable<Unit> MediaEnded => Observable.Never<Unit>();

    public IObservable<Unit> NextMediaOpened => Observable.Never<Unit>();

    public TimeSpan EditModeInOutPointOffset => TimeSpan.Zero;

    public Dictionary<VideoCameraAngle, IEnumerable<(string name, TimeSpan? startVideoBeforeInPoint)>> GameAssetsInfo { get; set; }
    public string[] SelectedPlaylistItemAssetIds => Array.Empty<string>();
    #endregion
}
