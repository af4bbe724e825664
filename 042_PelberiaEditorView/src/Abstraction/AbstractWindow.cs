using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Platform;
using Avalonia.Utilities;
using ReactiveUI;
using Splat;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces.Dialog;
using Pelberia.Editor.View.Events;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.View.Utilities;
using Pelberia.Themes.Avalonia.Controls;
using System.Threading.Tasks;

namespace Pelberia.Editor.View.Abstraction;

/// <summary>
/// Base for dialog windows. It records its activation time for owner selection and raises open and
/// close events that rebuild the native menu. Disposables holds its own subscriptions.
/// </summary>
public class AbstractWindow : CustomWindow, IDialogWindow, IWindowActivationTime, INativeMenuWindow
{
    #region Constants

    /// <summary>
    /// The default "Window" is kept until the Title subscription first assigns a title.
    /// </summary>
    public static readonly StyledProperty<string> TitleInNativeMenuProperty =
        AvaloniaProperty.Register<AbstractWindow, string>(nameof(TitleInNativeMenu), "Window");

    #endregion

    #region private Variables

    /// <summary>
    /// This must stay here so that it will still be available even after the finalizer has been called
    /// </summary>
    private readonly IEventManager _eventManager;

    #endregion

    #region Properties

    public CompositeDisposable Disposables { get; } = new CompositeDisposable();

    public bool CanMove { get; set; }

    public bool CanClose { get; set; }

    public bool CloseOnCtrlOrCmdW { get; set; }

    public DateTime ActivationTime { get; private set; }

    public Window? DesiredOwner { get; set; }

    protected NativeMenuBuilder NativeMenuBuilder => DependencyResolver.Get<NativeMenuBuilder>();

    /// <summary>
    ///     In-NativeMenu will always use the first line of the title, so:
    ///     if the title looks like this:
    ///     X
    ///     Y
    ///     TitleInNativeMenu will fallback to X.
    /// </summary>
    public string TitleInNativeMenu
    {
        get => GetValue(TitleInNativeMenuProperty);
        set => SetValue(TitleInNativeMenuProperty, value);
    }

    #endregion

    public AbstractWindow()
        : base()
    {
        // set here only to make sure tests don't break
        CloseOnCtrlOrCmdW = PlatformHelper.IsOsx;
        _eventManager = DependencyResolver.Get<IEventManager>();
        // Every window subscribes to the shared open-windows event, so any window opening or
        // closing rebuilds the native menu through each live window's SetupNativeMenu.
        _eventManager.GetEvent<OpenWindowsChangedEvent>()
            .Subscribe(OnOpenWindowsChanged)
            .DisposeWith(Disposables);
        // TitleInNativeMenu follows Title, so an explicit value is overwritten on the next Title
        // change.
        this.WhenAnyValue(t => t.Title)
            .Subscribe(title => TitleInNativeMenu = title!)
            .DisposeWith(Disposables);

        // This is a MacOS-related workaround, since a dialog shown once (Window.Show(Owner))
        // won't be shown in Exposй (All Windows overview), if Owner is set
        // (read: if a dialog is not just an application window).
        // So we need to show the dialog every time (?) the WindowState has changed
        // If Topmost is true, we need to set it to false and true again to get the correct look.
        // (https://github.com/AvaloniaUI/Avalonia/discussions/6183)
        this.WhenAnyValue(x => x.WindowState)
            .Where(x => x == WindowState.Normal && Topmost)
            .Subscribe(x =>
            {
                // Two toggles end on the original value (true). A single toggle would leave the
                // window non-topmost.
                Topmost = !Topmost;
                Topmost = !Topmost;
            })
            .DisposeWith(Disposables);
    }
    #region Private Functions

    private void SetupNativeMenu(OpenWindowsChangedEventArgs args)
    {
        SetupNativeMenu(DependencyResolver.Get<NativeMenuBuilder>(), args);
    }

    /// <summary>
    /// Sets up the native menu - You may override it, if you want to set up a different native menu for a window. (e.g. on the ProjectDataWindow)
    /// </summary>
    protected virtual void SetupNativeMenu(NativeMenuBuilder menuBuilder, OpenWindowsChangedEventArgs args)
    {
        // With no builder registered the method returns and the current native menu stays
        // unchanged.
        if (menuBuilder == null)
        {
            return;
        }

        INativeMenuHandler handler = DependencyResolver.Get<INativeMenuHandler>();
        if (handler != null)
        {
            handler.SetMenu(menuBuilder.Build());
        }
    }
    
    private void RaiseOpenWindowsCollectionChanged(OpenWindowsChangedEventArgs args)
    {
        var eventManager = DependencyResolver.Get<IEventManager>();
        eventManager.Raise<OpenWindowsChangedEvent, OpenWindowsChangedEventArgs>(args);
    }

    private void OnOpenWindowsChanged(OpenWindowsChangedEventArgs e)
    {
        SetupNativeMenu(e);
    }
    #endregion

    #region IDialogWindow

    #region Events

    /// <summary>
    ///<remarks>
    ///          <para>Consumers of the event must not rely on any thread context. Consumers which have a specific thread context may need to be responsible for switching to their desired thread. <see cref="DispatcherExtensions.InvokeAsync(System.Action)"/> or <see cref="DispatcherExtensions.InvokeAsync(System.Action,Avalonia.Threading.DispatcherPriority)"/> could be used for this.</para>
    ///          <para>As a consequence of this, <see cref="IDialogWindow"/> implementers may not gurantee any thread context on raising this event and must invoke it on an arbitrary thread.</para>
    ///        </remarks>
    /// </summary>
    protected event Action? _closed;

    #endregion

    /// <inheritdoc cref="IDialogWindow.Closed"/>
    event Action IDialogWindow.Closed
    {
        add => _closed += value;
        remove => _closed -= value;
    }

    void IDialogWindow.ShowDialog()
    {
        // The window state and Topmost are prepared before BeforeShow listeners run. AfterShow is
        // raised only after Activate has stamped ActivationTime.
        BeforeShowDialogWindow();
        _eventManager.Raise<WindowShowEvent, WindowShowEventArgs>(new WindowShowEventArgs(this, WindowShowType.BeforeShow));
        ShowDialogWindow();
        _eventManager.Raise<WindowShowEvent, WindowShowEventArgs>(new WindowShowEventArgs(this, WindowShowType.AfterShow));
        if (WindowStartupLocation == WindowStartupLocation.CenterOwner)
        {
            // Recentering runs after showing, so the size used is that of the shown window,
            // falling back to ClientSize while FrameSize is null.
            Recenter();
        }
    }

    /// <summary>
    /// Makes sure the window gets centered inside the owner.
    /// </summary>
    /// <remarks>In comparison to WindowStartupLocation.CenterOwner, this will center the window even after the position has been changed (e.g. by the user)</remarks>
    protected void Recenter()
    {
        // Dialog center is done by Avalonia.
        var dialogService = DependencyResolver.TryGet<IDialogService>();
        // While any native dialog is open, positioning is left to Avalonia and the window is not
        // moved.
        if (dialogService?.GetAllDialogs()?.Any(vm => vm.IsNative) ?? false)
        {
            return;
        }
        var owner = Owner as Window;
        if (owner != null)
        {
            // Owner sizes are device-independent and are converted with the owner's DesktopScaling
            // into pixels comparable to Position. For example, 800x600 at scaling 1.5 becomes
            // 1200x900.
            var scaling = owner.DesktopScaling;

            var current = new PixelRect(PixelSize.FromSize(FrameSize ?? ClientSize, scaling));
            var size = owner.FrameSize ?? owner.ClientSize;
            var ownerRect = new PixelRect(owner.Position, PixelSize.FromSize(size, scaling));
            var centered = ownerRect.CenterRect(current);

            // Clamping to the working area of the owner's screen keeps the dialog on-screen when
            // the owner sits near an edge.
            var workingArea = Screens.ScreenFromVisual(owner)?.WorkingArea;

            if (workingArea is { } workArea)
            {
                var right = workArea.Right - current.Width;
                var bottom = workArea.Bottom - current.Height;

                // An axis is clamped only if the dialog fits on it, since otherwise right < X
                // would invert the bounds. For example, a work area at X 0 and 1920 wide with a
                // 600-wide dialog gives X a range of 0..1320.
                if (workArea.X <= right)
                {
                    centered = centered.WithX(MathUtilities.Clamp(centered.X, workArea.X, right));
                }

                if (workArea.Y <= bottom)
                {
                    centered = centered.WithY(MathUtilities.Clamp(centered.Y, workArea.Y, bottom));
                }
            }

            Position = centered.Position;
        }
    }

    /// <summary>
    /// Is called before the dialog window gets shown
    /// </summary>
    protected virtual void BeforeShowDialogWindow()
    {
        // Restores a minimized or maximized window before showing. Topmost is copied from
        // DesiredOwner only as true and is never reset to false here.
        WindowState = WindowState.Normal;
        if (DesiredOwner != null && DesiredOwner.Topmost)
        {
            Topmost = true;
        }
    }

    /// <summary>
    /// Shows the dialog window
    /// </summary>
    protected virtual void ShowDialogWindow()
    {
        var owner = Owner as Window;
        if (owner != null)
        {
            Show(owner);
        }
        else if (DesiredOwner != null)
        {
            Show(DesiredOwner);
        }
        else
        {
            Show();
        }

        Activate();
        // GetActiveWindow uses this UTC stamp to pick the most recently activated window when none
        // is active.
        ActivationTime = DateTime.UtcNow;
    }
    #endregion

    #region Overrides

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        // Notifies every subscribed window so each rebuilds the native menu.
        RaiseOpenWindowsCollectionChanged(OpenWindowsChangedEventArgs.Opened(this));
    }

    protected override async void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        RaiseOpenWindowsCollectionChanged(OpenWindowsChangedEventArgs.Closed(this));
        // Closed handlers run on a thread-pool thread, in line with the rule that consumers must
        // not rely on a thread context, and only after the close event is raised.
        await Task.Run( () => _closed?.Invoke());
    }
    #endregion

    void IDialogWindow.Activate()
    {
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }
        // Setting Topmost to true and back brings the window forward without changing its stored
        // topmost setting.
        var topmost = Topmost;
        Topmost = true;
        Topmost = topmost;
        Activate();
    }

    public void SetDataContext(object dataContext)
    {
        DataContext = dataContext;
    }

    bool IDialogWindow.IsEnabled
    {
        get => IsEnabled;
        set => IsEnabled = value;
    }

    public void Close(bool initiatedByUser)
    {
        // Only requests not initiated by the user close the window. With initiatedByUser true,
        // nothing happens.
        if (!initiatedByUser)
        {
            Close();
        }
    }

    /// <inheritdoc />
    bool INativeMenuWindow.ShowInTaskbar => ShowInTaskbar;

    /// <summary>
    /// Goes through IDialogWindow.Activate, so a minimized window is restored first.
    /// </summary>
    public void BringWindowToFront()
    {
        ((IDialogWindow)this).Activate();
    }
}
