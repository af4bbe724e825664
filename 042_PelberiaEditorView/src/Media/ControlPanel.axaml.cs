/*
 * Hosts the media player's control panel: it loads its XAML layout, creates a
 * ControlPanelViewModel for the host id and registers that instance as a singleton in the
 * container. It wires a slider view into the named SliderPresenter and moves the slider's tooltip
 * with the full-screen state. It redraws the slider whenever the panel's opacity changes. The show
 * and hide methods only set Opacity or SubControlOpacity, which pass through these bindings.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Client.Controls.Slider;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.View.Media;

public partial class ControlPanel : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public static readonly StyledProperty<Guid> MediaPlayerHostIdProperty =
        AvaloniaProperty.Register<ControlPanel, Guid>(nameof(MediaPlayerHostId));

    public static readonly StyledProperty<double> SubControlOpacityProperty =
        AvaloniaProperty.Register<ControlPanel, double>(nameof(SubControlOpacity), 1.0d);

    public static readonly StyledProperty<bool> IsAutoHideControlsProperty =
        AvaloniaProperty.Register<ControlPanel, bool>(nameof(IsAutoHideControls), defaultValue: false);

    /// <summary>
    /// Resolves the container through DependencyResolver and chains to the main constructor.
    /// </summary>
    public ControlPanel() : this(DependencyResolver.Get<IDependencyInjectionContainer>())
    {
    }

    public ControlPanel(IDependencyInjectionContainer diContainer)
    {
        InitializeComponent();

        // In the designer the constructor stops here, so ViewModel stays null and no slider or
        // subscriptions are wired.
        if (Design.IsDesignMode) return;

        DataContext = ViewModel = DependencyResolver.CreateInstance<ControlPanelViewModel>(MediaPlayerHostId);

        // The factory returns this panel's view model instance rather than building a new one.
        DependencyResolver.Container
            .RegisterSingleton<ControlPanelViewModel>(() => ViewModel);

        // Runs after InitializeComponent, because the presenter comes from the loaded XAML.
        var sliderPresenter = this.Find<SliderPresenter>("SliderPresenter")!;

        var sliderView = new SliderView(sliderPresenter)
        {
            ViewModel = ViewModel.Slider
        };

        sliderPresenter.SetView(sliderView);

        ViewModel
            .WhenAnyValue(x => x.IsFullScreen)
            .ObserveOnUI()
            .Subscribe(isFullScreen =>
            {
                // In full screen the tooltip sits 35 units above its anchor; otherwise it sits 20
                // units below.
                sliderPresenter.SetValue(ToolTip.VerticalOffsetProperty, isFullScreen ? -35d : 20d);
            });

        this.WhenAnyValue(x => x.Opacity)
            .Subscribe(_ => sliderView.InvalidateVisual());
    }

    public Guid MediaPlayerHostId
    {
        get => GetValue(MediaPlayerHostIdProperty);
        set => SetValue(MediaPlayerHostIdProperty, value);
    }

    public double SubControlOpacity
    {
        get => GetValue(SubControlOpacityProperty);
        set => SetValue(SubControlOpacityProperty, value);
    }

    public bool IsAutoHideControls
    {
        get => GetValue(IsAutoHideControlsProperty);
        set => SetValue(IsAutoHideControlsProperty, value);
    }

    public ControlPanelViewModel ViewModel { get; }

    public void ShowWithAnimation()
    {
        Opacity = 1d;
    }

    public void HideWithAnimation()
    {
        Opacity = 0d;
    }

    public void ShowSubControlsWithAnimations()
    {
        SubControlOpacity = 1d;
    }

    public void HideSubControlsWithAnimations()
    {
        SubControlOpacity = 0d;
    }
}
