using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Xaml.Interactivity;
using Pelberia.Controls;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using Row = Pelberia.Tests.Editor.ListProxyTests.Row;

namespace Pelberia.Tests.Editor;

public class EditorViewSortTests
{
    private sealed class HeaderClickGrid : GridView
    {
        public void ClickHeader(Avalonia.Controls.DataGridColumn column) => OnColumnSorting(new DataGridColumnEventArgs(column));
    }

    // GridViewDataColumn's constructor needs its header cell set by reflection, which fails here.
    private sealed class Column : GridViewDataColumnBase
    {
    }

    [AvaloniaFact]
    public void A_header_click_sorts_the_panel_list_by_its_column_and_a_second_click_reverses_it()
    {
        var proxy = new ListProxy<Row>(new ObservableCollection<Row> { new("b", 1), new("c", 2), new("a", 3) });
        var column = new Column { SortMemberPath = nameof(Row.Title) };
        var grid = new HeaderClickGrid { ItemsSource = proxy };
        grid.Columns.Add(column);
        Interaction.GetBehaviors(grid).Add(new SmartSortBehavior());

        grid.ClickHeader(column);
        Assert.Equal(new[] { "a", "b", "c" }, proxy.Select(r => r.Title));
        Assert.Equal(ListSortDirection.Ascending, column.SortDirection);

        grid.ClickHeader(column);
        Assert.Equal(new[] { "c", "b", "a" }, proxy.Select(r => r.Title));
        Assert.Equal(ListSortDirection.Descending, column.SortDirection);
    }
}
