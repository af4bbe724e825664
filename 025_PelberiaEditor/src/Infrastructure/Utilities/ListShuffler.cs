/*
 * Shuffles the display order of a proxied list by giving each item a random ShuffleOrder and
 * sorting on it, and restores the normal order by sorting on Order. Both operations clear the
 * current sorting, set the new sort column and rebuild the list.
 */
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Controls;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class ListShuffler<TItem> where TItem : class, IShuffleItem
{
    private readonly ListProxy<TItem> _items;
    private readonly Random _shuffleRandom = new();

    public ListShuffler(ListProxy<TItem> items)
    {
        _items = items;
    }

    public void AddShuffleOrder()
    {
        // The shuffled values are a permutation of 0 to Count-1, so each item gets a distinct
        // position. For example, three items could get 2, 0 and 1.
        var tmpItems = Enumerable.Range(0, _items.Count).ToList();

        Shuffle(tmpItems);

        _items.RemoveSorting();

        // Notifications are held back while the orders are written, so the rebuild after sorting
        // is what makes the change visible.
        using (_items.SuspendNotifications())
        {
            var i = 0;
            foreach (var item in _items)
            {
                item.ShuffleOrder = tmpItems[i++];
            }
        }

        _items.UpdateSorting(nameof(IShuffleItem.ShuffleOrder)); //to not report correct ShuffleOrder we don't want to set new sort direction
        _items.BuildList(dontCloseEditPanel: false); //need rebuild list because of suspend notification BuildList
    }

    public void RemoveShuffleOrder()
    {
        _items.RemoveSorting();
        _items.UpdateSorting(nameof(IShuffleItem.Order)); //revert sort column and direction
        _items.BuildList(dontCloseEditPanel: false);
    }

    /// <summary>
    /// Fisher–Yates shuffle: walking from the end, each slot swaps with a random index at or before
    /// it, which gives every ordering an equal chance.
    /// </summary>
    private void Shuffle<T>(IList<T> list)
    {
        var shufflesCount = list.Count;

        while (shufflesCount > 1)
        {
            shufflesCount--;
            var randomIndex = _shuffleRandom.Next(shufflesCount + 1);
            (list[randomIndex], list[shufflesCount]) = (list[shufflesCount], list[randomIndex]);
        }
    }
}
