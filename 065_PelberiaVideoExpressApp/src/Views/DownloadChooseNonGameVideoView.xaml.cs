/*
 * Avalonia reactive view typed to DownloadChooseNonGameVideoViewModel, whose constructor loads its
 * XAML layout.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

#nullable disable

namespace Pelberia.VideoExpress.App.Views;

public class DownloadChooseNonGameVideoView
    : ReactiveUserControl<DownloadChooseNonGameVideoViewModel>
{
    public DownloadChooseNonGameVideoView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the control's matching XAML so its declared child controls exist.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
