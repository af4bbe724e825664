/*
 * Tests the filtering types with small predicates. FilterableCollection shows the source items the
 * predicate keeps, sorted by its comparer, and follows source changes. A value facet group counts
 * items per value, a missing value included, and CompositeFilterPredicate combines predicates with
 * and or or.
 */
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Tests.Common;

public class FilteringTests
{
    private sealed class Threshold : IFilterPredicate<int>
    {
        public int Min;
        /// <summary>
        /// True means the item is filtered out, here every item below Min.
        /// </summary>
        public bool IsFiltered(int item) => item < Min;
    }

    private sealed record Shot(string Player);

    private sealed class ByPlayer : ValueFilterFacetGroup<Shot, string>
    {
        public ByPlayer() : base(s => s.Player) { }
    }

    [Fact]
    public void FilteredItems_follow_the_source_and_a_changed_filter_applies_on_ApplyFilter()
    {
        var source = new ReactiveList<int> { 1, 5, 3 };
        var filter = new Threshold { Min = 3 };
        var collection = new FilterableCollection<int>(source, filter, (a, b) => a.CompareTo(b));

        // 1 is below 3 and filtered; 5 and 3 remain and come sorted as 3, 5.
        Assert.Equal(new[] { 3, 5 }, collection);

        source.Add(4);
        Assert.Equal(new[] { 3, 4, 5 }, collection);

        filter.Min = 5;
        // Changing Min alone changes nothing until ApplyFilter runs the predicate again, which
        // then drops 3 and 4.
        Assert.Equal(new[] { 3, 4, 5 }, collection);
        collection.ApplyFilter();
        Assert.Equal(new[] { 5 }, collection);
    }

    [Fact]
    public void A_value_facet_group_makes_a_facet_for_items_without_a_value_and_counts_them()
    {
        var shots = new[] { new Shot("Ann"), new Shot(null), new Shot("Ann") };
        var group = new ByPlayer();

        group.CreateFacets(shots, false);
        group.UpdateState(shots);

        // Ann's facet counts 2 and the facet for the null player counts 1, in that order.
        Assert.Equal(new[] { 2, 1 }, group.VisibleFacets.Select(f => f.Count));
    }

    [Fact]
    public void CompositeFilterPredicate_filters_when_every_predicate_does_or_with_UseOr_when_any_does()
    {
        var composite = new CompositeFilterPredicate<int>(new Threshold { Min = 2 }, new FilterPredicate<int>(i => i % 2 == 1)) { UseOr = false };

        // With and, 1 is below 2 and odd, so it is filtered; 3 is odd but not below 2, so it is
        // kept.
        Assert.True(composite.IsFiltered(1));
        Assert.False(composite.IsFiltered(3));

        composite.UseOr = true;
        // With or, 3 is filtered for being odd, while 4 is neither odd nor below 2.
        Assert.True(composite.IsFiltered(3));
        Assert.False(composite.IsFiltered(4));
    }
}
