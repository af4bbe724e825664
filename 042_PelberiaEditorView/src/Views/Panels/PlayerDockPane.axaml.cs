using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Media;
using Pelberia.Editor.View.Services;

namespace Pelberia.Editor.View.Views.Panels;

/// <summary>
/// The docked player: makes the one media player host of the app and moves it into whichever
/// layout the player host service names (this pane's while docked, the player window's while
/// undocked); when the player is docked again the pane takes it back.
/// </summary>
public partial class PlayerDockPane : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PlayerDockPane()
    {
        InitializeComponent();

        if (Design.IsDesignMode)
        {
            return;
        }

        var hostService = DependencyResolver.Get<IPlayerHostService>();
        var player = new MediaPlayerHost();
        hostService.ActivePlayerHost.Subscribe(layout =>
        {
            (player.Parent as Panel)?.Children.Remove(player);
            layout.Children.Add(player);
        });

        var dockLayout = this.FindControl<Grid>("PlayerHost")!;
        this.GetObservable(IsVisibleProperty)
            .Where(isDocked => isDocked)
            .Subscribe(_ => hostService.SetPlayerHost(dockLayout));
    }
}
