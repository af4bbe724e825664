/*
 * Defines the video screen as a navigation view typed to VideoViewModel, building its layout from
 * the paired XAML.
 */
#region

using Pelberia.Baseball.Core.ViewModels.Games;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

#endregion

namespace Pelberia.Baseball.App.Game;

public sealed partial class VideoView : NavigationViewBase<VideoViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public VideoView()
    {
        InitializeComponent();
    }
}
