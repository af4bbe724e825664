/*
 * Produces a filtered view of a source collection for text search, kept in source order, using
 * DynamicData. InitItems wraps the source in a SourceList and keeps a map from each item to its
 * position. It filters by a predicate over the current query, sorts by that position and binds the
 * result to a read-only collection. Search pushes a new query, which reruns the filter, and
 * returns that collection. Before InitItems the owner's items are returned instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;
using DynamicData;
using DynamicData.Binding;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.ObjectModel;

namespace Pelberia.Controls
{
    /**
     * at first we have Sorted and Filtered items (new created)
     * Sorted must be sorted by inital order and by difference when it's previous prefix
     * Filtered must be filtered by Selector and current search value
     **/
    internal class TextSearchHelper : AvaloniaObject
    {
        public static readonly DirectProperty<TextSearchHelper, TextSearchType> TextSearchTypeProperty =
            AvaloniaProperty.RegisterDirect(nameof(TextSearchType), (TextSearchHelper c) => c.TextSearchType, (TextSearchHelper c, TextSearchType v) => c.TextSearchType = v, TextSearchType.StartsWith);


        /// <summary>
        /// Turns an item into the text matched against; by default its ToString.
        /// </summary>
        public Func<object, string?> Selector { get; set; } = v => v?.ToString();
        public ItemsControl? Owner { get; set; }

        [Obsolete("use only result items")]
        public IEnumerable? Items => ResultItems;

        private IEnumerable<object>? _sourceItems;
        private SourceList<object>? _sourceList;
        private IDisposable? _sourceSubscriptions;
        /// <summary>
        /// A BehaviorSubject, so the filter built in InitItems starts from the latest query.
        /// </summary>
        ISubject<string?> _search = new BehaviorSubject<string?>(null);
        private TextSearchType _textSearchType = TextSearchType.Contains;
        private ReadOnlyObservableCollection<object>? _resultItems;

        public void InitItems(IEnumerable sourceItems)
        {
            // Reference-type sequences pass through by covariance, and other plain sequences are
            // cast element by element. A notifying collection that is not IEnumerable<object> is
            // refused.
            _sourceItems = sourceItems as IEnumerable<object>;
            if (_sourceItems is null && sourceItems is not null && sourceItems is not INotifyCollectionChanged)
            {
                _sourceItems = sourceItems.Cast<object>();
            }

            if (sourceItems is not null && _sourceItems is null)
            {
                throw new NotSupportedException("we support only IEnumerable<object>");
            }
            IObservable<IChangeSet<object>>? changes;
            if (_sourceItems is INotifyCollectionChanged)
            {
                changes = _sourceItems?.ToObservableChangeSetEx();
            }
            else
            {
                changes = _sourceItems?.AsObservableChangeSet();
            }
            // A repeated call releases the previous pipeline and list before building new ones.
            _sourceSubscriptions?.Dispose();
            _sourceList?.Dispose();
            _sourceList = new SourceList<object>(changes);
            var resort = new Subject<Unit>();
            // at first Sorted
            var sortKeys = new Dictionary<object, int>();
            IObservable<Func<object, bool>>? filters;
            // each time current search is changed then Filtered also must be changed
            filters = _search.Select(v => new Func<object, bool>(o => Predicate(o, v)));
            _sourceSubscriptions = _sourceList.Connect().ForEachItemChange(o =>
            {
                switch (o.Reason)
                {
                    case ListChangeReason.Add:
                        // Inserting shifts every later item down one: with A at 0 and B at 1,
                        // adding C at 1 gives C 1 and B 2.
                        sortKeys[o.Current] = o.CurrentIndex;
                        // if previous exists then we change it
                        // if current already exists then we also must recalculate
                        var recalculate = sortKeys.Where(x => x.Key != o.Current)
                                .Where(x => x.Value >= o.CurrentIndex).ToArray();
                        foreach(var r in recalculate)
                        {
                            sortKeys[r.Key] = r.Value + 1;
                        }
                        break;
                    case ListChangeReason.Remove:
                        // Removal leaves a gap in the keys, which the ascending sort tolerates
                        // since only relative order counts.
                        sortKeys.Remove(o.Current);
                        break;
                    case ListChangeReason.Replace:
                        sortKeys[o.Current] = o.CurrentIndex;
                        break;
                    case ListChangeReason.Clear:
                        sortKeys.Clear();
                        break;
                    case ListChangeReason.Moved:
                        // A move renumbers every item from the list's current order and asks the
                        // sort to run again.
                        var index = 0;
                        foreach (var item in _sourceList!.Items)
                        {
                            sortKeys[item] = index++;
                        }
                        resort.OnNext(Unit.Default);
                        break;
                }
            })
                .Filter(filters)
                .Sort(SortExpressionComparer<object>.Ascending(o => sortKeys[o]), resort: resort)
                .Bind(out _resultItems)
                .DisposeMany().Subscribe();

            // A null query lets every item through, so the result starts as the whole source.
            Search(null);
        }


        public TextSearchType TextSearchType 
        { 
            get => _textSearchType;
            set => SetAndRaise(TextSearchTypeProperty, ref _textSearchType, value);  
        }

        public IEnumerable Search(string? search)
        {
            _search.OnNext(search);
            return ResultItems!;
        }

        private bool Predicate(object obj, string? search)
        {
            // An empty query matches everything.
            if (string.IsNullOrEmpty(search))
                return true;
            var strValue = Selector(obj);
            if (string.IsNullOrEmpty(strValue))
                return false;
            // Case is ignored: "Ap" found at 0 in "apple" passes StartsWith, while "pl" at 2
            // passes only Contains and Mixed.
            var containsAt = strValue.IndexOf(search, StringComparison.OrdinalIgnoreCase);
            switch (TextSearchType)
            {
                case TextSearchType.Contains:
                    return containsAt >= 0;
                case TextSearchType.StartsWith:
                    return containsAt == 0;
                case TextSearchType.Mixed:
                    return containsAt >= 0;
            }
            return true;
        }

        public IEnumerable? ResultItems => (IEnumerable?)_resultItems ?? Owner?.Items;
    }
}
