/*
 * Hosts a Skia-drawn matrix view inside an Avalonia user control and keeps it tied to the bound
 * view model. When the DataContext changes, the search bar is reconnected. For a new view model, a
 * fresh matrix view is also built on the timeline presenter, a context menu provider is created
 * for it, and the previous view is then disposed. Control plus the mouse wheel changes the
 * timeline's canvas scale. A change in the horizontal scroll bar's visibility lays the view out
 * again.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Reactive;
using ReactiveUI;
using Splat;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Tagging;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.Infrastructure.SourceManager;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel;
using Pelberia.Client.Controls.Avalonia.ViewHosts;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;
using Skia = Pelberia.Client.Controls.Skia;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Client.Controls.Matrix;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Behaviors;
using Grid = Avalonia.Controls.Grid;

namespace Pelberia.Editor.View.Panels;

public partial class MatrixPanel : UserControl, IDisposable
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Looked up by name on each access rather than cached in a field.
    /// </summary>
    private EditViewSearchBar EditViewSearchBar => this.FindControl<EditViewSearchBar>("EditViewSearchBar");

    readonly CompositeDisposable _disposables = new CompositeDisposable();
    /// <summary>
    /// The view model the current view was built for; comparing against it skips rebuilding when
    /// the same instance is set again.
    /// </summary>
    MatrixContentViewViewModel _vm;
    /// <summary>
    /// Stays null until the first matching view model arrives, so later uses check for null.
    /// </summary>
    Pelberia.Client.Skia.Layout.View _view;

    public MatrixPanel() : this(Locator.Current.GetService<IDependencyInjectionContainer>())
    {
    }

    public MatrixPanel(IDependencyInjectionContainer diContainer)
    {
        CtrlWheelZoomRouting.SetPreferLocalCtrlWheelZoom(this, true);
        InitializeComponent();

        // The Avalonia will instanciated this class and call its parameterless constructor.
        // For instanciation of child view models it can be handled via injection, for instanciation
        // of views this does not work because it needs the advanced constructor.
        if (Design.IsDesignMode == true)
            return;

        var skiaHost = this.Find<TimelinePresenter>("skiaHost");

        var pm = this.Find<Grid>("MatrixFrame");

        // Each view model set connects the search bar again; switching to another one also rebuilds
        // the matrix view and context menu provider. A null or non-matching DataContext leaves the
        // search bar disconnected.
        DataContextChanged += (s, e) =>
        {
            EditViewSearchBar.Disconnect();
            var viewModel = DataContext as MatrixContentViewViewModel;

            if (viewModel == null)
                return;

            EditViewSearchBar.Connect(viewModel.MatrixPanel, viewModel.MatrixPanel.SearchPanelFilterColumnProvider);

            // Do not re-create the view if the same view model is bound to it
            if (this._vm == viewModel)
                return;
            _vm = viewModel; 


            var oldView = _view;
            // The new view is handed to the presenter before the old one is disposed, so the
            // presenter never holds a disposed view.
            _view = new Pelberia.Client.Controls.Matrix.Matrix(this._vm.MatrixPanel.Timeline, skiaHost);
            skiaHost.SetView(this._view);

            // Built through the container with the new view, the MatrixFrame grid and the panel
            // view model as extra arguments.
            skiaHost.ContextMenuProvider = diContainer.CreateInstance<MatrixContextMenuProvider>(this._view, pm, _vm.MatrixPanel);
            oldView?.Dispose();
        };

        _disposables.Add(skiaHost);
        // With handledEventsToo false, wheel events that a child control already marked handled
        // never reach the zoom handler.
        AddHandler(PointerWheelChangedEvent, HandlePointerWheelChanged, RoutingStrategies.Bubble, handledEventsToo: false);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        var hsb = this.FindControl<ScrollBar>("HorizontalScrollBar");

        hsb.WhenAnyValue(sb => sb.IsVisible)
            .Subscribe(HorizontalScrollBar_IsVisibleChanged)
            .DisposeWith(_disposables);
    }

    void HorizontalScrollBar_IsVisibleChanged(bool obj)
    {
        // Lays the view out again with its existing frame so it follows the space the scroll bar
        // frees or takes.
        _view?.Layout(_view.LayoutFrame);
    }

    void HandlePointerWheelChanged(object sender, PointerWheelEventArgs e)
    {
        // Plain wheel scrolling and panels without a timeline are left to other handlers.
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control) || _vm?.MatrixPanel?.Timeline == null)
            return;

        var timeline = _vm.MatrixPanel.Timeline;
        var currentScale = timeline.CanvasScale;

        if (e.Delta.Y > 0)
        {
            // Steps of 0.05 are clamped to the range 0.6 to 1.6; for example, 1.58 plus 0.05 gives
            // 1.63, which is stored as 1.6.
            timeline.CanvasScale = Math.Min(currentScale + 0.05f, 1.6f);
        }
        else if (e.Delta.Y < 0)
        {
            timeline.CanvasScale = Math.Max(currentScale - 0.05f, 0.6f);
        }
        else
        {
            // A wheel event with no vertical delta stays unhandled, so it keeps bubbling.
            return;
        }

        // Marking the event handled stops it from also scrolling parent controls.
        e.Handled = true;
    }

    public void Dispose()
    {
        // Releases the search bar first, then the presenter and the scroll bar subscription, and
        // finally the current view.
        EditViewSearchBar.Disconnect();
        _disposables.Dispose();
        _view?.Dispose();
    }
}
