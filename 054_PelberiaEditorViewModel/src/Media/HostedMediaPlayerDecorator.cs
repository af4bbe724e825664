/*
 * Wraps an IMediaPlayer so that loading content activates it in its host view model and closing
 * deactivates it there, while every other member forwards to the wrapped player. Position and the
 * two live-preview flags are mirrored into this object's own reactive properties, so bindings
 * against the decorator get change notifications for them. The other properties are read through
 * from the player on each access. Event subscriptions attach directly to the wrapped player's
 * events. The type parameter gives subclasses a typed view of the same player for members outside
 * IMediaPlayer.
 */
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model;
using ReactiveUI;
using Splat;
using System.Runtime.CompilerServices;
using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Media;

/// <summary>
/// T is constrained to a class so the wrapped player can be cast to it with the as operator.
/// </summary>
public abstract class HostedMediaPlayerDecorator<T> : ReactiveObject, IMediaPlayer
    where T: class
{
    private readonly MediaPlayerHostViewModel _host;
    private readonly IMediaPlayer _player;

    private readonly ObservableAsPropertyHelper<double> _position;
    private readonly ObservableAsPropertyHelper<bool> _isLivePreviewActive;
    private readonly ObservableAsPropertyHelper<bool> _isLivePreviewAvailable;

    /// <summary>
    /// Yields null when the wrapped player does not implement T; subclasses dereference it with the
    /// null-forgiving operator and so depend on the player they were given implementing T.
    /// </summary>
    protected T? Player => _player as T;

    public TimeSpan FrameStepDuration => _player.FrameStepDuration;

    /// <summary>
    /// Add and remove pass the handler straight to the wrapped player, so the inner player invokes
    /// it, and unsubscribing through either object has the same effect.
    /// </summary>
    public event Action? MediaOpened
    {
        add => _player.MediaOpened += value;
        remove => _player.MediaOpened -= value;
    }

    public event Action? MediaEnded
    {
        add => _player.MediaEnded += value;
        remove => _player.MediaEnded -= value;
    }

    public event Action? MediaEndedReverse
    {
        add => _player.MediaEndedReverse += value;
        remove => _player.MediaEndedReverse -= value;
    }

    public event Action? MediaFailed
    {
        add => _player.MediaFailed += value;
        remove => _player.MediaFailed -= value;
    }

    public event Action? StateChanged
    {
        add => _player.StateChanged += value;
        remove => _player.StateChanged -= value;
    }

    public event Action? DurationChanged
    {
        add => _player.DurationChanged += value;
        remove => _player.DurationChanged -= value;
    }

    public event Action? ActualSizeChanged
    {
        add => _player.ActualSizeChanged += value;
        remove => _player.ActualSizeChanged -= value;
    }

    public Guid Id => _player.Id;
    public double Width => _player.Width;
    public double Height => _player.Height;

    /// <summary>
    /// Read from the mirrored helper rather than the player, so the decorator itself raises
    /// PropertyChanged when the inner Position changes.
    /// </summary>
    public double Position => _position.Value;
    public double Duration => _player.Duration;

    public double AbsolutePosition => _player.AbsolutePosition;
    public double AbsoluteDuration => _player.AbsoluteDuration;

    /// <summary>
    /// Unlike Position and the live-preview flags, plain read-throughs like this raise no change
    /// notification from the decorator.
    /// </summary>
    public double PlaybackRate => _player.PlaybackRate;

    public MediaState CurrentState => _player.CurrentState;

    public MediaState RequestedState => _player.RequestedState;

    public bool IsSeeking => _player.IsSeeking;

    public bool IsLivePreviewActive => _isLivePreviewActive.Value;

    public bool IsLivePreviewAvailable => _isLivePreviewAvailable.Value;

    public HostedMediaPlayerDecorator(
        MediaPlayerHostViewModel host,
        IMediaPlayer player)
    {
        _host = host;
        _player = player;

        // WhenAnyValue emits the current value on subscription and ToProperty subscribes
        // immediately, so all three helpers hold the player's values before the constructor
        // returns.
        _position = player.WhenAnyValue(p => p.Position).ToProperty(this, p => p.Position);
        _isLivePreviewActive = player.WhenAnyValue(p => p.IsLivePreviewActive).ToProperty(this, p => p.IsLivePreviewActive);
        _isLivePreviewAvailable = player.WhenAnyValue(p => p.IsLivePreviewAvailable).ToProperty(this, p => p.IsLivePreviewAvailable);
    }

    public Task LoadContentAsync(IMediaPlayerContent content, bool initiatedByUser, CancellationToken token = default)
    {
        // Activation happens before the load starts, so the host already treats this player as
        // active, and has raised PlayerDeactivated for the others, while content loads. The host
        // ignores the call if this id was never enlisted.
        _host.ActivatePlayer(_player.Id);

        return _player.LoadContentAsync(content, initiatedByUser, token);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public Task Play() => _player.Play();
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public Task Pause() => _player.Pause();
    public Task Close()
    {
        // Deactivation in the host does nothing unless this player is currently the host's active
        // player.
        _host.DeactivatePlayer(_player.Id);
        return _player.Close();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void Replay(bool requestPlay) => _player.Replay(requestPlay);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public bool CanCloseWith(PanelDescriptor panelHost) => _player.CanCloseWith(panelHost);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public bool CanCloseWith(IPlaybackContent content) => _player.CanCloseWith(content);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public bool CanHandle(IPlaybackContent content) => _player.CanHandle(content);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void SetLivePreview(bool active) => _player.SetLivePreview(active);
}
