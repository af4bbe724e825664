// Stand-in for ReactiveUI's old CreateDerivedCollection (removed from ReactiveUI), written from the
// project's callers: a read-only view of a source sequence, projected, filtered and ordered, that
// follows the source's changes (collection changes, item changes of a change-tracking source, and an
// extra trigger) and is rebuilt by Reset().
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ReactiveUI
{
    public class ReactiveDerivedCollection<TSource, TValue> : ReactiveList<TValue>, IReactiveDerivedList<TValue>
    {
        private readonly IEnumerable<TSource> _source;
        private readonly Func<TSource, TValue> _selector;
        private readonly Func<TSource, bool> _filter;
        private readonly Func<TValue, TValue, int> _orderer;
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private List<(TSource Source, TValue Value)> _mapped = new List<(TSource, TValue)>();

        public ReactiveDerivedCollection(IEnumerable<TSource> source, Func<TSource, TValue> selector, Func<TSource, bool> filter,
            Func<TValue, TValue, int> orderer, IObservable<Unit> signalReset, IScheduler scheduler)
        {
            _source = source;
            _selector = selector;
            _filter = filter ?? (_ => true);
            _orderer = orderer;

            var changes = new List<IObservable<Unit>>();
            if (source is INotifyCollectionChanged incc)
                changes.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => incc.CollectionChanged += h, h => incc.CollectionChanged -= h).Select(_ => Unit.Default));
            if (source is IReactiveNotifyCollectionItemChanged<TSource> itemChanges)
                changes.Add(itemChanges.ItemChanged.Select(_ => Unit.Default));
            if (signalReset != null)
                changes.Add(signalReset);
            var merged = changes.Merge();
            if (scheduler != null) merged = merged.ObserveOn(scheduler);
            _subscriptions.Add(merged.Subscribe(_ => Refresh()));

            Refresh();
        }

        /// <summary>Rebuilds the view from the source with the current filter and order.</summary>
        public override void Reset() => Refresh();

        public void Dispose() => _subscriptions.Dispose();

        // A change the view's own listeners make while it is being rebuilt (e.g. an item's property
        // set on its insertion) rebuilds it again once the current rebuild is done.
        private bool _refreshing, _refreshAgain;

        private void Refresh()
        {
            if (_refreshing)
            {
                _refreshAgain = true;
                return;
            }
            _refreshing = true;
            try
            {
                do
                {
                    _refreshAgain = false;
                    Rebuild();
                }
                while (_refreshAgain);
            }
            finally
            {
                _refreshing = false;
            }
        }

        private void Rebuild()
        {
            // Values already made for a source item are kept, so the selector runs only for new items.
            var previous = new Dictionary<object, Queue<TValue>>(ReferenceEqualityComparer.Instance);
            var nullValues = new Queue<TValue>();
            foreach (var (src, value) in _mapped)
            {
                var queue = src == null ? nullValues : previous.TryGetValue(src, out var q) ? q : previous[src] = new Queue<TValue>();
                queue.Enqueue(value);
            }

            var mapped = new List<(TSource Source, TValue Value)>();
            foreach (var src in _source.ToList())
            {
                if (!_filter(src)) continue;
                var queue = src == null ? nullValues : previous.TryGetValue(src, out var q) ? q : null;
                mapped.Add((src, queue != null && queue.Count > 0 ? queue.Dequeue() : _selector(src)));
            }
            if (_orderer != null)
                mapped = mapped.OrderBy(m => m.Value, Comparer<TValue>.Create((a, b) => _orderer(a, b))).ToList();
            _mapped = mapped;

            var target = mapped.Select(m => m.Value).ToList();
            var comparer = EqualityComparer<TValue>.Default;

            // Items no longer in the view are removed, the new ones inserted at their place.
            var wanted = target.GroupBy(v => (object)v).ToDictionary(g => g.Key ?? NullKey, g => g.Count());
            for (var i = Count - 1; i >= 0; i--)
            {
                var key = (object)this[i] ?? NullKey;
                if (wanted.TryGetValue(key, out var n) && n > 0) wanted[key] = n - 1;
                else RemoveAt(i);
            }
            for (var i = 0; i < target.Count; i++)
            {
                if (i < Count && comparer.Equals(this[i], target[i])) continue;
                var j = -1;
                for (var k = i + 1; k < Count; k++)
                    if (comparer.Equals(this[k], target[i])) { j = k; break; }
                if (j >= 0) RemoveAt(j);
                Insert(i, target[i]);
            }
            if (Count > target.Count) RemoveRange(target.Count, Count - target.Count);
        }

        private static readonly object NullKey = new object();
    }

    public static class ReactiveDerivedCollectionMixins
    {
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(this IEnumerable<T> source, Func<T, TNew> selector,
            Func<T, bool> filter = null, Func<TNew, TNew, int> orderer = null, IScheduler scheduler = null)
            => new ReactiveDerivedCollection<T, TNew>(source, selector, filter, orderer, null, scheduler);

        /// <summary>additionalChangesTrigger also rebuilds the view, e.g. when the source is a plain sequence.</summary>
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew, TDontCare>(this IEnumerable<T> source, Func<T, TNew> selector,
            Func<T, bool> filter, Func<TNew, TNew, int> orderer, IObservable<TDontCare> additionalChangesTrigger, IScheduler scheduler = null)
            => new ReactiveDerivedCollection<T, TNew>(source, selector, filter, orderer, additionalChangesTrigger?.Select(_ => Unit.Default), scheduler);
    }
}
