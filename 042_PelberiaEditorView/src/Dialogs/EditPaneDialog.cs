/*
 * Hosts a pane in a dialog window and remembers its position, size and window state per pane id
 * through IPaneService. The constructor loads the saved state, then subscribes to bounds, position
 * and window-state changes, which keep the latest Normal-state geometry and the current and
 * previous states up to date. Before the window is shown, the saved window state is applied and
 * the first input element under "presenter" gets focus. On close, the tracked values are written
 * back to the pane service and the view model is closed.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Editor.Services;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Dialogs;

public partial class EditPaneDialog : WindowBase
{
    /// <summary>
    /// When loadXaml is false the XAML is not loaded; both constructors pass true.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }

    private readonly IPaneService _paneService;

    /// <summary>
    /// Together with _winState this keeps the current state and the one before the latest change,
    /// so a Fullscreen state can be swapped for the state that preceded it.
    /// </summary>
    private WinState _lastWinState;
    private WinState _winState;

    public double LastWidth { get; set; }

    public double LastHeight { get; set; }

    public PixelPoint LastPosition { get; set; }

    public EditPaneDialogViewModel DialogViewModel { get; }

    /// <summary>
    /// Without a view model, DialogViewModel stays null, so pane state is neither loaded nor saved
    /// and TryActivate does nothing.
    /// </summary>
    public EditPaneDialog() : base(false)
    {
        InitializeComponent(true);
    }

    public EditPaneDialog(EditPaneDialogViewModel dlgVm) : base(dlgVm, true)
    {
        DialogViewModel = dlgVm;
        InitializeComponent();

        // allow closing with Ctrl+W or Cmd+W
        CloseOnCtrlOrCmdW = true;
        // The service must be assigned before LoadPaneState, which uses it.
        _paneService = DependencyResolver.Get<IPaneService>();
        LoadPaneState();

        this.WhenAnyValue(w => w.Bounds)
            .Subscribe(OnSizeChanged)
            .DisposeWith(Disposables);

        // Detached again in OnClosed.
        PositionChanged += EditPaneDialog_PositionChanged;
        // No window base reports state changes, so the state property is watched here.
        this.GetObservable(WindowStateProperty)
            .Subscribe(OnWindowStateChanged)
            .DisposeWith(Disposables);
    }

    protected override void BeforeShowDialogWindow()
    {
        base.BeforeShowDialogWindow();
        // We wait for window to be ready to avoid size changes once it is visible
        SetLastWindowState();

        // Assumes the XAML contains a control named "presenter"; focus goes to its first
        // descendant that implements IInputElement.
        var presenter = this.Find<Control>("presenter");
        var focusable = presenter!.FindDescendantOfType<IInputElement>();
        focusable?.Focus();

    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        TryActivate();

        // The helper calls TryActivate back and is disposed with the window through Disposables.
        KeyboardFocusRecognizer tabActivationHelper = new(this, TryActivate);
        Disposables.Add(tabActivationHelper);
    }

    private void TryActivate()
    {
        DialogViewModel?.ViewModel?.ActivateView(CancellationToken.None);
    }

    /// <summary>
    /// Only used when first shown, we want to restore the window state to last value if moving displays
    /// </summary>
    private void SetLastWindowState()
    {
        if (WindowStartupLocation != WindowStartupLocation.Manual)
            return;

        // Only runs for a restored position; for example, saved Fullscreen with previous Maximized
        // opens Maximized.
        _winState = (_winState == WinState.Fullscreen) ? _lastWinState : _winState;
        // WinState keeps the numbers of Avalonia's WindowState (Normal, Minimized, Maximized, FullScreen).
        WindowState = (WindowState)_winState;
    }

    private void EditPaneDialog_PositionChanged(object sender, PixelPointEventArgs e)
    {
        // Positions of maximized or minimized windows are ignored, so the restorable Normal
        // position survives.
        if (WindowState != WindowState.Normal)
            return;
        LastPosition = e.Point;
    }

    private void OnSizeChanged(global::Avalonia.Rect bounds)
    {
        if (WindowState != WindowState.Normal)
            return;
        // Zero sizes are skipped so they never replace a real size.
        if (!bounds.Width.NearEqualTo(0))
            LastWidth = bounds.Width;
        if (!bounds.Height.NearEqualTo(0))
            LastHeight = bounds.Height;
    }

    private void OnWindowStateChanged(WindowState windowState)
    {
        // Shifts the current state into the previous one before reading the new state from the
        // WindowState property.
        _lastWinState = _winState;
        _winState = (WinState)WindowState;
    }

    private void LoadPaneState()
    {
        if (DialogViewModel?.PaneId is null)
            return;
        var paneState = _paneService.GetOrAdd(DialogViewModel.PaneId);
        // A missing coordinate becomes 0; for example, X=120 with no Y gives (120, 0).
        if (paneState.X is not null || paneState.Y is not null)
        {
            // doesn't make much sense to restore position if not specified
            WindowStartupLocation = WindowStartupLocation.Manual;
            Position = new PixelPoint((int)(paneState.X ?? 0), (int)(paneState.Y ?? 0));
            LastPosition = Position;
        }
        else
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        _lastWinState = paneState.LastWinState;
        _winState = paneState.WinState;

        if (paneState.Width is not null && !paneState.Width.Value.NearEqualTo(0))
            Width = paneState.Width.Value;

        if (paneState.Height is not null && !paneState.Height.Value.NearEqualTo(0))
            Height = paneState.Height.Value;
        // Saving right away persists an entry that GetOrAdd may have just created.
        _paneService.Save(paneState);
    }

    private void SavePaneState()
    {
        if (DialogViewModel?.PaneId is null)
            return;
        var paneState = _paneService.GetOrAdd(DialogViewModel.PaneId);
        paneState.X = LastPosition.X;
        paneState.Y = LastPosition.Y;
        // A zero size leaves the previously stored size in place.
        if (!LastWidth.NearEqualTo(0))
            paneState.Width = LastWidth;
        if (!LastHeight.NearEqualTo(0))
            paneState.Height = LastHeight;
        paneState.WinState = _winState;
        paneState.LastWinState = _lastWinState;
        _paneService.Save(paneState);
    }

    protected override void OnClosed(EventArgs e)
    {
        SavePaneState();
        ViewModel.Close();

        // Disposes only the first IDisposable descendant found.
        this.FindDescendantOfType<IDisposable>()?.Dispose();

        PositionChanged -= EditPaneDialog_PositionChanged;

        base.OnClosed(e);
    }
}
