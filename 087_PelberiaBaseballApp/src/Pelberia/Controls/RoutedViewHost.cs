using System;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;

namespace Pelberia.Controls;

/// <summary>
/// Shows the view of the router's current view model. The views stay in the host as long as its
/// cache provider keeps them: the current one is visible, the others are hidden, so navigating back
/// reuses a kept view instead of building a new one.
/// </summary>
public class RoutedViewHost : UserControl
{
    public static readonly StyledProperty<RoutingState> RouterProperty =
        AvaloniaProperty.Register<RoutedViewHost, RoutingState>(nameof(Router));

    public static readonly StyledProperty<IRoutedViewHostCacheProvider> CacheProviderProperty =
        AvaloniaProperty.Register<RoutedViewHost, IRoutedViewHostCacheProvider>(nameof(CacheProvider));

    public static readonly DirectProperty<RoutedViewHost, bool> IsEmptyProperty =
        AvaloniaProperty.RegisterDirect<RoutedViewHost, bool>(nameof(IsEmpty), o => o.IsEmpty);

    private readonly Panel _panel = new();
    private IDisposable _routerSubscription;
    private bool _isEmpty = true;

    public RoutedViewHost()
    {
        Content = _panel;
        // Unless the host is given a provider, no view is kept past its route.
        CacheProvider = new EmptyRoutedViewHostCacheProvider();
    }

    public RoutingState Router
    {
        get => GetValue(RouterProperty);
        set => SetValue(RouterProperty, value);
    }

    public IRoutedViewHostCacheProvider CacheProvider
    {
        get => GetValue(CacheProviderProperty);
        set => SetValue(CacheProviderProperty, value);
    }

    /// <summary>
    /// True while no view is shown.
    /// </summary>
    public bool IsEmpty
    {
        get => _isEmpty;
        private set => SetAndRaise(IsEmptyProperty, ref _isEmpty, value);
    }

    public IViewLocator ViewLocator { get; set; }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == RouterProperty)
        {
            _routerSubscription?.Dispose();
            _routerSubscription = Router?.CurrentViewModel.Subscribe(Navigate);
        }
        else if (change.Property == CacheProviderProperty)
        {
            if (change.OldValue is IRoutedViewHostCacheProvider { Views: INotifyCollectionChanged oldViews })
            {
                oldViews.CollectionChanged -= OnViewsChanged;
            }

            if (change.NewValue is IRoutedViewHostCacheProvider { Views: INotifyCollectionChanged newViews })
            {
                newViews.CollectionChanged += OnViewsChanged;
            }

            // A provider given after the route was set shows the current route's view.
            if (Router?.GetCurrentViewModel() is { } current)
            {
                Navigate(current);
            }
            else
            {
                SyncViews();
            }
        }
    }

    private void Navigate(IRoutableViewModel viewModel)
    {
        var cache = CacheProvider;

        if (viewModel is null)
        {
            cache.CurrentView = null;
            SyncViews();
            return;
        }

        var view = cache.GetView(viewModel);
        if (view is null)
        {
            view = (ViewLocator ?? global::ReactiveUI.ViewLocator.Current).ResolveView(viewModel)
                ?? throw new InvalidOperationException($"No view is registered for {viewModel.GetType().FullName}.");
            view.ViewModel = viewModel;
            cache.AddView(viewModel, view);
        }
        else if (view.ViewModel != viewModel)
        {
            view.ViewModel = viewModel;
        }

        cache.CurrentView = view;
        SyncViews();
    }

    private void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e) => SyncViews();

    /// <summary>
    /// Puts the kept views into the panel and shows only the current one.
    /// </summary>
    private void SyncViews()
    {
        var cache = CacheProvider;
        var views = cache?.Views.OfType<Control>().ToList() ?? new();

        foreach (var gone in _panel.Children.Where(c => !views.Contains(c)).ToList())
        {
            _panel.Children.Remove(gone);
        }

        foreach (var view in views.Where(v => !_panel.Children.Contains(v)))
        {
            _panel.Children.Add(view);
        }

        var current = cache?.CurrentView as Control;
        foreach (var view in views)
        {
            view.IsVisible = view == current;
        }

        IsEmpty = current is null || !views.Contains(current);
    }
}
