using System.Collections.Specialized;
using System.Linq;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A grid container for the tab header.
/// </summary>
public class TabContainerGrid :Grid
{
    /// <summary>
    /// Upper bound in pixels for each tab column. Star sizing shares the space evenly below this
    /// bound.
    /// </summary>
    private const double DefaultTabWidth = 180;

    /// <summary>
    /// Columns are rebuilt on every add, remove or reorder, so column indexes always follow the
    /// current child order.
    /// </summary>
    protected override void ChildrenChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        base.ChildrenChanged(sender, e);
        DistributeColumns();
    }

    /// <summary>
    /// Distributes the columns so that each tab has at most <see cref="DefaultTabWidth"/> width.
    /// </summary>
    private void DistributeColumns()
    {
        ColumnDefinitions.Clear();
        var counter = 0;

        // Only children with a positive MaxWidth get a column, and children without one keep their
        // old column index. With three such tabs and 900 pixels available, each gets 180 pixels;
        // with 300 pixels, each gets 100.
        foreach (var child in Children.Where(child => child.MaxWidth > 0))
        {
            ColumnDefinitions.Insert(counter, new ColumnDefinition(GridLength.Star)
            {
                MaxWidth = DefaultTabWidth
            });

            SetColumn(child, counter);
            counter++;
        }
    }
}
