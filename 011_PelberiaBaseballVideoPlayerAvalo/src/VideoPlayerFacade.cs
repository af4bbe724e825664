/*
 * Hosts a video player control in an Avalonia layout and, with adorners on, shows it through an
 * adorner that either follows a placeholder host or is released for full-screen display. The
 * constructor routes pointer presses on the host and the adorner to play/pause, and with adorners
 * on it tracks the host's visual-tree attachment and the IsFullScreen value. CreateVideoPlayer
 * builds the player, places its control, then calls InitVideoPlayer.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Common.Security;
using Pelberia.VideoPlayer.FFME.Avalonia;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public class VideoPlayerFacade : VideoPlayerBase, IUIVideoPlayerFacade
{
    private AdornerLayer _adornerLayer;

    /// <summary>
    /// Set to true here, so the constructor and CreateVideoPlayer take the adorner path.
    /// </summary>
    private bool _useAdorner = true;

    public Control VideoHost { get; } = new Decorator();

    public Border Adorner { get; } = new Border { Background = Brushes.Black };
    
    private FullScreenVideoControls _fullScreenControls = new FullScreenVideoControls() { IsVisible = false };

    public VideoPlayerFacade(IVideoConfigurationProvider configuration, IAuthenticationService authenticationService) : base(configuration, authenticationService)
    {
        VideoHost.PointerPressed += VideoHost_PointerPressed;
        // The adorner is drawn over the host, so it can take the press itself.
        Adorner.PointerPressed += VideoHost_PointerPressed;

        if (_useAdorner)
        {
            VideoHost.AttachedToVisualTree += VideoHost_AttachedToVisualTree;
            VideoHost.DetachedFromVisualTree += VideoHost_DetachedFromVisualTree;

            // WhenAnyValue also emits the current value on subscribing, so OnFullScreenChanged
            // runs once during construction.
            this.WhenAnyValue(x => x.IsFullScreen)
                .Subscribe(OnFullScreenChanged);
        }
    }

    protected override void CreateVideoPlayer(string cacheFolder, string downloadFolder)
    {
        var playerImpl = new FFMEVideoPlayerAvalonia(true, true, cacheFolder,
            downloadFolder)
        {
            LowPriorityRendering = true, IsMuted = IsMuted, Volume = Volume
        };

        var player = _player;
        var playerHost = VideoHost as Decorator;
        
        // An Avalonia control can have only one parent, so the old player's control is taken out
        // of both containers before the new one is placed.
        if(player != null)
        {
            playerHost!.Child = null;
            Adorner.Child = null;
        }


        _player = playerImpl;
        // The token is read on each call, so the player gets the service's current value.
        _player.RetrieveAuthenticationToken = () => AuthenticationService.AccessToken;

        if (_useAdorner)
        {
            Adorner.Child = playerImpl.Control as Control;
            // Removing first keeps a single wheel handler when CreateVideoPlayer runs more than
            // once.
            Adorner.PointerWheelChanged -= OnPlayerMouseWheel;
            Adorner.PointerWheelChanged += OnPlayerMouseWheel;
            // The empty panel keeps the host's layout slot, and the adorner is placed over it.
            playerHost!.Child = new Panel();
        }
        else
        {
            playerHost!.Child = (playerImpl.Control as Control);
        }

        InitVideoPlayer();

    }

    void VideoHost_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (e.Handled) return;

        TogglePlayPause();
        e.Handled = true;
    }

    private void OnFullScreenChanged(bool fullScreen)
    {
        if (fullScreen)
        {
            // Without an adorned element the adorner no longer follows VideoHost's bounds, and
            // clearing clip and transform shows it in full.
            AdornerLayer.SetAdornedElement(Adorner, null);
            Adorner.Clip = null;
            Adorner.RenderTransformOrigin = RelativePoint.Center;
            Adorner.RenderTransform = null;

            _fullScreenControls.IsVisible = true;
        }
        else
        {
            AdornerLayer.SetAdornedElement(Adorner, VideoHost);
            _fullScreenControls.IsVisible = false;
        }

        Adorner.InvalidateMeasure();
        VideoHost.InvalidateMeasure();
    }
    
    private AdornerLayer GetAdornerLayer(Control control)
    {
        // First throws InvalidOperationException if no ancestor has this name or it has no
        // AdornerLayer child.
        var decoratorOverlay = control.GetVisualAncestors().OfType<Control>().First(c => c.Name == "FullScreenVideoAdornerManager");
        var result = decoratorOverlay.GetVisualChildren().OfType<AdornerLayer>().First();
        return result;
    }
    
    private void VideoHost_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        _adornerLayer = GetAdornerLayer(VideoHost);
        if (!_adornerLayer.Children.Contains(Adorner))
        {
            // The check is repeated inside the queued call because another attachment may add the
            // adorner before it runs.
            Dispatcher.UIThread.InvokeAsync(() => { if (!_adornerLayer.Children.Contains(Adorner)) _adornerLayer.Children.Add(Adorner); });
        }
    }

    private void VideoHost_DetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        _adornerLayer?.Children.Remove(Adorner);
    }

    void OnPlayerMouseWheel(object sender, PointerWheelEventArgs e)
    {
        // Marking the event handled keeps the wheel from also reaching enclosing controls.
        e.Handled = true;
        OnMouseWheel(e.Delta.Y);
    }
}
