using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using System;

using Avalonia.Interactivity;
using Pelberia.Editor.Model.Extensions;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media.Immutable;
using Pelberia.Themes;

namespace Pelberia.Editor.View.Media;

public partial class MediaPlayerHost : UserControl, IDisposable
{
    private void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public MediaPlayerHost()
    {
        if (!Design.IsDesignMode)
        {
            LogoProvider = DependencyResolver.Get<ILogoProvider>();
        }

        InitializeComponent();

        // The drawing canvas over the player is the control panel's text overlay canvas.
        var controlPanel = this.FindControl<ControlPanel>("PlayerControlPanel")!;
        this.FindControl<Control>("CanvasView")!.DataContext = controlPanel.ViewModel?.TextOverlayCanvas;
    }

    /// <summary>
    /// The logo shown behind the player while it shows nothing.
    /// </summary>
    public ILogoProvider? LogoProvider { get; }

    /// <summary>
    /// Lets go of the view model, so its bindings and the control panel's end with the host.
    /// </summary>
    public void Dispose()
    {
        DataContext = null;
    }
}
