/*
 * Picks a sort strategy for a grid view from the runtime type of its ItemsSource and attaches it.
 * The strategy is rebuilt each time ItemsSource changes. Once attached, the strategy is asked to
 * sync its sort from the list proxy, but only when the grid has a DataContext. Only one instance
 * may be applied per control.
 */
using Avalonia;
using Avalonia.Xaml.Interactivity;
using Pelberia.Controls;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.ComponentModel;

namespace Pelberia.Editor.View.Behaviors;

public class SmartSortBehavior : Behavior<GridView>
{
    private ISortBehavior? _sortBehavior;

    private void AttachSort()
    {
        if (AssociatedObject?.ItemsSource == null)
        {
            DetachSort();
        }
        else
        {
            var itemsSourceType = AssociatedObject.ItemsSource.GetType();

            // Example: an ItemsSource of type ListProxy<Row> gives SortBehavior<Row> through
            // reflection; any other type, generic or not, gives DefaultSortBehavior.
            _sortBehavior = itemsSourceType.IsGenericType && 
                itemsSourceType.GetGenericTypeDefinition() == typeof(ListProxy<>)
                ? (ISortBehavior)Activator.CreateInstance(typeof(SortBehavior<>).MakeGenericType(itemsSourceType.GenericTypeArguments))!
                : new DefaultSortBehavior();

            _sortBehavior.Attach(AssociatedObject);
        }

        if (_sortBehavior != null && AssociatedObject?.DataContext != null)
        {
            _sortBehavior.TrySynchronizeSortFromListProxy();
        }
    }

    private void DetachSort()
    {
        _sortBehavior?.Detach();
    }

    protected override void OnAttached()
    {
        // A second SmartSortBehavior on the same control throws here, before any handler is
        // attached.
        if (AssociatedObject.HasBehavior(b => b != this && b is SmartSortBehavior))
        {
            throw new NotSupportedException($"Cannot apply multiple instances of {typeof(SmartSortBehavior)} to the same control.");
        }
       
        base.OnAttached();

        var grid = AssociatedObject;

        if (grid != null)
        {
            grid.PropertyChanged += EditorGrid_PropertyChanged;
        }

        AttachSort();
    }

    private void EditorGrid_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // The check matches on the property name alone, and every ItemsSource change detaches the
        // current strategy before building a new one.
        if (e.Property.Name == nameof(AssociatedObject.ItemsSource))
        {
            DetachSort();
            AttachSort();
        }
    }

    protected override void OnDetaching()
    {
        var grid = AssociatedObject;

        if (grid != null)
        {
            grid.PropertyChanged -= EditorGrid_PropertyChanged;
        }

        DetachSort();

        base.OnDetaching();
    }
}
