using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.Media;

/// <summary>
/// The host's video player: the player control made for it, and the player view model over that
/// control and a playback bridge of its own.
/// </summary>
public partial class VideoPlayer : UserControl, IMediaPlayerView
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public VideoPlayer()
    {
        InitializeComponent();

        if (Design.IsDesignMode)
        {
            return;
        }

        var controlView = DependencyResolver.Get<IVideoPlayerControlView<Control>>();
        var eventManager = DependencyResolver.Get<IEventManager>();
        var bridge = new PlaybackBridge(eventManager, controlView.Player,
            DependencyResolver.Get<IHyperManagerService>(),
            DependencyResolver.Get<IHttpClientBuilder>(),
            DependencyResolver.Get<IOnline>());

        MediaPlayer = new VideoPlayerViewModel(eventManager, controlView.Player, bridge);
        this.FindControl<ContentControl>("PlayerPresenter")!.Content = controlView.View;
    }

    public IMediaPlayer? MediaPlayer { get; }

    /// <summary>
    /// The host switches players from the playback service's thread.
    /// </summary>
    public void Show() => Dispatcher.UIThread.Post(() => IsVisible = true);

    public void Hide() => Dispatcher.UIThread.Post(() => IsVisible = false);
}
