using System;
using Avalonia.Controls;
using Avalonia.Threading;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels;

/// <summary>
/// Base of the panels that show their view model's items in a grid: the view model is the
/// DataContext, and the grid scrolls to each item the view model asks for.
/// </summary>
public abstract class PanelBase<TViewModel, TItem> : UserControl
    where TViewModel : PanelBaseViewModel<TItem>
    where TItem : class
{
    private TViewModel? _subscribedViewModel;

    public TViewModel? ViewModel => DataContext as TViewModel;

    /// <summary>
    /// The grid that shows the items; without one, scroll requests are ignored.
    /// </summary>
    protected virtual GridView? GetGridView() => null;

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Detach from the previous view model first, so the handler is never subscribed twice.
        if (_subscribedViewModel != null)
            _subscribedViewModel.ScrollIntoView -= OnScrollIntoView;
        _subscribedViewModel = ViewModel;
        if (_subscribedViewModel != null)
            _subscribedViewModel.ScrollIntoView += OnScrollIntoView;
    }

    private void OnScrollIntoView(TItem item)
    {
        // Posted at Background priority so the grid has laid out a newly added row first.
        Dispatcher.UIThread.Post(() => GetGridView()?.ScrollIntoView(item, null), DispatcherPriority.Background);
    }
}
