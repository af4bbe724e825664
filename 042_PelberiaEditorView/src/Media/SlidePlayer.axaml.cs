using System;
using System.IO;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.Media;

/// <summary>
/// The host's slide player: shows the image of the slide its view model has loaded and reports
/// the image's size back as the content size.
/// </summary>
public partial class SlidePlayer : UserControl, IMediaPlayerView
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SlidePlayer()
    {
        InitializeComponent();

        if (Design.IsDesignMode)
        {
            return;
        }

        var viewModel = new SlidePlayerViewModel(DependencyResolver.Get<IEventManager>());
        MediaPlayer = viewModel;

        var image = this.FindControl<Image>("SlideImage")!;
        viewModel.WhenAnyValue(x => x.ImagePath)
            .Subscribe(path => Dispatcher.UIThread.Post(() =>
            {
                var bitmap = path is not null && File.Exists(path) ? new Bitmap(path) : null;
                (image.Source as IDisposable)?.Dispose();
                image.Source = bitmap;
                viewModel.SetContentSize(bitmap?.Size.Width ?? double.NaN, bitmap?.Size.Height ?? double.NaN);
            }));
    }

    public IMediaPlayer? MediaPlayer { get; }

    /// <summary>
    /// The host switches players from the playback service's thread.
    /// </summary>
    public void Show() => Dispatcher.UIThread.Post(() => IsVisible = true);

    public void Hide() => Dispatcher.UIThread.Post(() => IsVisible = false);
}
