/*
 * Hosts a Skia-drawn tagging surface and binds it to a TaggingCanvasViewModel taken from the
 * DataContext. After the XAML loads, it keeps the view model's viewport in step with the canvas
 * host's size. Whenever the DataContext changes, it rewires focus requests and builds a context
 * menu provider through the DI container. Control plus mouse wheel is caught on the tunnel route
 * and turned into scale commands, and Dispose ends every subscription.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Tagging.Avalonia.ContextMenu;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Themes.Avalonia.Controls;
using System.Reactive.Disposables;

namespace Pelberia.Client.Controls.Tagging.Components;

/// <summary>
/// Tagging canvas component.
/// </summary>
public partial class TaggingCanvas : UserControl, IDisposable
{
    private readonly IDependencyInjectionContainer _diContainer;

    private TaggingCanvasViewModel? _viewModel;
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    /// <summary>
    /// Gets a view model.
    /// </summary>
    public TaggingCanvasViewModel? ViewModel
    {
        get => _viewModel;
        // The handler is detached from the old view model before it is attached to the new one, so
        // a replaced view model stops focusing this control, and assigning the same instance twice
        // leaves exactly one subscription.
        internal set
        {
            if (_viewModel != null)
            {
                _viewModel.FocusRequested -= ViewModelFocusRequested;
            }

            _viewModel = value;

            if (_viewModel != null)
            {
                _viewModel.FocusRequested += ViewModelFocusRequested;
            }
        }
    }

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="diContainer">DI container.</param>
    /// <param name="skipInitializeComponent">Skip initialize component for testing purposes.</param>
    public TaggingCanvas(IDependencyInjectionContainer diContainer, bool skipInitializeComponent = false)
    {
        CtrlWheelZoomRouting.SetPreferLocalCtrlWheelZoom(this, true);
        if (!skipInitializeComponent)
        {
            InitializeComponent();
            // Initialize looks up CanvasHost, so it only works after the XAML has loaded; when
            // loading is skipped, no subscriptions are created.
            Initialize();
        }

        // Tunnel routing lets this handler see the wheel event before the child controls, and
        // marking it handled stops them from scrolling.
        AddHandler(PointerWheelChangedEvent, HandlePointerWheelChanged, RoutingStrategies.Tunnel);
        _diContainer = diContainer;
    }

    /// <summary>
    /// Ctor.
    /// </summary>
    public TaggingCanvas()
        : this(DependencyResolver.Get<IDependencyInjectionContainer>(), skipInitializeComponent: false)
    {
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Initialize component.
    /// </summary>
    private void Initialize()
    {
        ViewModel = DataContext as TaggingCanvasViewModel;

        // Bounds is pushed now and on every resize, for example 800x600 becomes SKSize(800, 600);
        // it is ignored while no view model is set.
        _ = this.FindControl<SkiaCanvasHost>("CanvasHost")!.WhenAnyValue(o => o.Bounds)
            .Subscribe(b =>
            {
                if (ViewModel == null) return;
                ViewModel.ScrollViewModel.ViewPort = new SkiaSharp.SKSize((float)b.Width, (float)b.Height);
            })
            .DisposeWith(_disposables);

        _ = Observable.FromEventPattern(h => DataContextChanged += h, h => DataContextChanged -= h)
            .Subscribe(_ =>
            {
                var canvasHost = this.FindControl<SkiaCanvasHost>("CanvasHost");
                canvasHost!.DisposeWith(_disposables);
                var canvasFrame = this.FindControl<Grid>("CanvasFrame");
                ViewModel = DataContext as TaggingCanvasViewModel;
                if (ViewModel == null) return;
                // A new provider is created on each change that brings a TaggingCanvasViewModel.
                canvasHost!.ContextMenuProvider = _diContainer.CreateInstance<TaggingCanvasContextMenuProvider>(
                    canvasHost,
                    canvasFrame,
                    ViewModel);
            })
            .DisposeWith(_disposables);
    }

    private void HandlePointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // Wheel events without Control, or with no view model, pass through unhandled, so normal
        // scrolling still happens.
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control) || ViewModel == null)
        {
            return;
        }

        // Delta.Y of +1 scales by +step and -1 by -step; a purely horizontal wheel event (Y = 0)
        // runs no command but is still marked handled.
        float scaleStep = (float)TaggingCanvasViewModel.ScaleTickFrequency;
        if (e.Delta.Y > 0)
        {
            ViewModel.ScaleByCommand.Execute(scaleStep);
        }
        else if (e.Delta.Y < 0)
        {
            ViewModel.ScaleByCommand.Execute(-scaleStep);
        }

        e.Handled = true;
    }

    private void ViewModelFocusRequested()
    {
        this.FindControl<SkiaCanvasHost>("CanvasHost")?.Focus(NavigationMethod.Unspecified, KeyModifiers.None);
    }

    /// <summary>
    /// Avalonia's Dispose.
    /// </summary>
    public void Dispose()
    {
        _disposables.Dispose();
        // Clearing the view model through the setter detaches FocusRequested.
        ViewModel = null;
    }
}
