using System.Collections.Immutable;

namespace Pelberia.Editor.ViewModel.Services.ObjectMarking;

/// <summary>
/// Set changes that also report which items actually changed, so a marker can save and notify
/// only when something did.
/// </summary>
internal static class ImmutableHashSetExtensions
{
    public static (ImmutableHashSet<T> Set, IReadOnlyCollection<T> Added) Add<T>(this ImmutableHashSet<T> set, IEnumerable<T> items)
    {
        var added = items.Where(item => !set.Contains(item)).Distinct(set.KeyComparer).ToList();
        return (set.Union(added), added);
    }

    public static (ImmutableHashSet<T> Set, IReadOnlyCollection<T> Removed) Remove<T>(this ImmutableHashSet<T> set, IEnumerable<T> items)
    {
        var removed = items.Where(set.Contains).Distinct(set.KeyComparer).ToList();
        return (set.Except(removed), removed);
    }
}
