/*
 * Sets a TabControl's top padding from the tab count of its SelectionDialogViewModel: no padding
 * for exactly one tab, 16 otherwise. The count is re-checked whenever the Tabs collection changes.
 * The handler is hooked only when the behavior is attached, and is removed when it detaches or
 * leaves the visual tree.
 */
using Avalonia.Controls;
using Avalonia.Reactive;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Dialogs;

public class ChangePaddingOnSingleTabBehavior : Behavior<TabControl>
{
    /// <summary>
    /// Remembers which view model carries the handler, so it is removed from that same instance
    /// even if DataContext changes later.
    /// </summary>
    private ViewModel.Dialogs.SelectionDialogViewModel? _subscribedViewModel;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject?.DataContext is ViewModel.Dialogs.SelectionDialogViewModel vm)
        {
            // Dropping any earlier subscription first keeps a repeated attach from adding a second
            // handler.
            Unsubscribe();
            _subscribedViewModel = vm;
            vm.Tabs.CollectionChanged += Tabs_CollectionChanged;
        }

        RefreshPadding();
    }

    private void Unsubscribe()
    {
        if (_subscribedViewModel is not null)
        {
            _subscribedViewModel.Tabs.CollectionChanged -= Tabs_CollectionChanged;
            _subscribedViewModel = null;
        }
    }

    private void Tabs_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        RefreshPadding();
    }

    private void RefreshPadding()
    {
        var viewModel = AssociatedObject?.DataContext as ViewModel.Dialogs.SelectionDialogViewModel;
        if (viewModel is null)
            return;

        // One tab gives Thickness(0,0,0,0); zero tabs or three tabs give Thickness(0,16,0,0).
        AssociatedObject!.Padding = new global::Avalonia.Thickness(0, viewModel.Tabs.Count == 1 ? 0 : 16, 0, 0);
    }

    protected override void OnDetachedFromVisualTree()
    {
        // Unsubscribes from the view model that was subscribed at attach time.
        Unsubscribe();

        base.OnDetachedFromVisualTree();
    }

    protected override void OnDetaching()
    {
        Unsubscribe();

        base.OnDetaching();
    }
}
