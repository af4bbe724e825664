/*
 * Base for DataGrid behaviors that track which stored-settings context a grid belongs to, and tell
 * subclasses when that context may have changed. On attach it resolves settings and the user
 * context, records the default sport name, and subscribes to the grid's DataContextChanged event
 * and the user context's Loaded event, handling both on the UI thread. Each handler refreshes
 * SportName before calling the subclass hook, and a data-context change also refreshes
 * ContextIdentifier, so overrides see current values. All subscriptions are held in Disposables,
 * which is recreated on each attach and disposed on detach.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.View.Behaviors;

public abstract class PersistingColumnsDataGridBehavior : Behavior<DataGrid>
{
    private IUserContext? _userContext;
    private PanelPlacement _placement;
    private string? _gridName;

    /// <summary>
    /// Runs on the UI thread after a Loaded event from the user context, once SportName has been
    /// refreshed.
    /// </summary>
    protected abstract void OnUseContextLoaded();
    /// <summary>
    /// Runs on the UI thread after DataContextChanged, with ContextIdentifier and SportName already
    /// updated.
    /// </summary>
    protected abstract void OnDataDataContextChanged();

    private Serilog.ILogger? _logger;
    protected Serilog.ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());

    protected ISettings? Settings { get; private set; }
    protected CompositeDisposable? Disposables { get; private set; }

    public static readonly DirectProperty<PersistingColumnsDataGridBehavior, PanelPlacement> PlacementProperty =
        AvaloniaProperty.RegisterDirect<PersistingColumnsDataGridBehavior, PanelPlacement>(
            nameof(Placement),
            o => o.Placement,
            (o, v) => o.Placement = v);

    public static readonly DirectProperty<PersistingColumnsDataGridBehavior, string?> GridNameProperty =
        AvaloniaProperty.RegisterDirect<PersistingColumnsDataGridBehavior, string?>(
            nameof(GridName),
            o => o.GridName,
            (o, v) => o.GridName = v);

    public PanelPlacement Placement { get => _placement; set => SetAndRaise(PlacementProperty, ref _placement, value); }

    public string? GridName { get => _gridName; set => SetAndRaise(GridNameProperty, ref _gridName, value); }

    protected string? SportName { get; set; }

    protected string? ContextIdentifier { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();

        // allow reattach: dispose previous subscriptions
        Disposables?.Dispose();
        // Subclasses add their own subscriptions to this instance after base.OnAttached returns,
        // so it is created before the null check below.
        Disposables = new CompositeDisposable();

        var d = AssociatedObject;
        if (d == null)
        {
            return;
        }

        Settings = DependencyResolver.Get<ISettings>();
        _userContext = DependencyResolver.Get<IUserContext>();

        SportName = _userContext.Current.DefaultSport?.Name;

        Observable.FromEventPattern(h => d.DataContextChanged += h, h => d.DataContextChanged -= h)
                  .ObserveOnUI()
                  .Subscribe(_ =>
                  {
                      // Becomes null when the new DataContext does not implement
                      // IContextDependentGridColumnPositionPersistence, which changes the key that
                      // subclasses build from it.
                      ContextIdentifier = (d.DataContext as IContextDependentGridColumnPositionPersistence)
                          ?.ContextIdentifier;
                      SportName = _userContext.Current.DefaultSport?.Name;

                      OnDataDataContextChanged();
                  })
                  .DisposeWith(Disposables);

        Observable.FromEvent(h => _userContext.Loaded += h, h => _userContext.Loaded -= h)
                  .ObserveOnUI()
                  .Subscribe(_ =>
                  {
                      SportName = _userContext.Current.DefaultSport?.Name;
                      OnUseContextLoaded();
                  })
                  .DisposeWith(Disposables);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        Disposables?.Dispose();
    }
}
