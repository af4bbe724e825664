/*
 * Tests the ListProxy view over an observable source: its filter, its multi-column sort, its
 * handling of items added to the source later, and how ListShuffler sets and removes a shuffle
 * order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Utilities;

namespace Pelberia.Tests.Editor;

public class ListProxyTests
{
    /// <summary>
    /// Also used as the row type of the grid sort test; ShuffleOrder is settable so that
    /// ListShuffler can write it.
    /// </summary>
    public class Row : IShuffleItem
    {
        public Row(string title, int order) { Title = title; Order = order; }
        public string Title { get; }
        public int Order { get; }
        public int ShuffleOrder { get; set; }
    }

    [Fact]
    public void A_panel_list_shows_the_source_items_its_filter_passes_in_sort_order_and_follows_the_source()
    {
        var source = new ObservableCollection<Row> { new("b", 2), new("hidden", 3), new("a", 1) };
        var proxy = new ListProxy<Row>(source);
        // The filter is stored under an owner key (here the test itself), so a later AddOrUpdate
        // from the same owner replaces it.
        proxy.Filter.AddOrUpdate(this, r => r.Title != "hidden");
        proxy.UpdateSorting(nameof(Row.Order), true);

        // Added after the filter and sort were set: "c" with Order 0 goes first, and "hidden"
        // stays out.
        source.Add(new Row("c", 0));

        Assert.Equal(new[] { "c", "a", "b" }, proxy.Select(r => r.Title));
    }

    [Fact]
    public void The_last_sorted_column_becomes_the_primary_key_and_the_earlier_ones_break_ties()
    {
        var source = new ObservableCollection<Row> { new("b", 1), new("a", 2), new("a", 1) };
        var proxy = new ListProxy<Row>(source);

        proxy.UpdateSorting(nameof(Row.Order), false);
        proxy.UpdateSorting(nameof(Row.Title), true);

        Assert.Equal(new[] { (nameof(Row.Title), true), (nameof(Row.Order), false) }, proxy.GetSortedProperties());
        // Title ascending is the primary key and Order descending breaks the tie between the two
        // "a" rows: a/2 before a/1, then b/1.
        Assert.Equal(new[] { ("a", 2), ("a", 1), ("b", 1) }, proxy.Select(r => (r.Title, r.Order)));
    }

    [Fact]
    public void Removing_the_shuffle_brings_back_the_order_of_the_rows()
    {
        // With 20 rows, a shuffle is unlikely to leave the original order, so restoring that order
        // is a real check.
        var source = new ObservableCollection<Row>(Enumerable.Range(1, 20).Select(i => new Row($"r{i}", i)));
        var proxy = new ListProxy<Row>(source);
        var shuffler = new ListShuffler<Row>(proxy);

        shuffler.AddShuffleOrder();
        // While the shuffle is on, the proxy lists the rows in rising ShuffleOrder.
        Assert.Equal(proxy.Select(r => r.ShuffleOrder).OrderBy(o => o), proxy.Select(r => r.ShuffleOrder));
        shuffler.RemoveShuffleOrder();

        Assert.Equal(Enumerable.Range(1, 20), proxy.Select(r => r.Order));
    }
}
