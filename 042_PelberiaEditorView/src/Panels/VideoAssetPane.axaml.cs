/*
 * Avalonia dock pane for video assets that loads its XAML layout, marks itself as the video-assets
 * pane type, and, outside the designer, binds a view model and registers with the app action
 * service.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Editor.View.Panels;

public partial class VideoAssetPane : DockPane, IAppActionTarget, IDockPaneSupportsActivation
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public VideoAssetPaneViewModel ViewModel { get; }

    public VideoAssetPane()
    {
        InitializeComponent();
        this.DockPaneType = Pelberia.Controls.Interfaces.DockPaneType.VideoAssetsPane;
    }

    /// <summary>
    /// Chaining to this() sets layout and pane type first, so a design-mode early return still
    /// yields a usable pane, with ViewModel left null and no registration.
    /// </summary>
    public VideoAssetPane(VideoAssetPaneViewModel viewModel, IAppActionService appActionService) : this()
    {
        if (global::Avalonia.Controls.Design.IsDesignMode)
            return;
        this.DataContext = this.ViewModel = viewModel;

        appActionService.Register(this);
    }
}
