/*
 * Builds Avalonia DataGridCollectionView instances from a sequence of items. It applies one filter
 * and a list of sort keys collected through chained With calls, then can wrap the view. Each
 * wrapper exposes the view's items, its filter (with change notifications) and its collection and
 * sort changes as observables. The custom-sorting wrappers watch the sort descriptions. When a
 * single sort on a new column is added and the column's inversed status equals IsAscendingDefault,
 * they flip that sort's direction. The subclasses only change how a property path is reduced to a
 * column name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Collections;
using ReactiveUI;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services.DataGrid;

namespace TelvaRia.App.Services.DataGrid
{
    public class DataCollectionViewBuilder : IDataCollectionViewBuilder
    {
        /// <summary>
        /// Sort keys in the order they were added; the first becomes the primary sort description
        /// in Build and later ones only break ties.
        /// </summary>
        private readonly List<(string path, bool descending)> _sorting = [];

        /// <summary>
        /// Only the last WithFilter call is kept; null leaves every item visible.
        /// </summary>
        private Func<object, bool>? _filter;

        public IDataCollectionViewBuilder WithSorting(string sortProperty, bool descending)
        {
            _sorting.Add((sortProperty, descending));
            return this;
        }

        public IDataCollectionViewBuilder WithFilter<T>(Func<T, bool> filter)
        {
            // Adapts the typed predicate for the untyped view; an item that is not a T makes this
            // cast throw InvalidCastException when the view filters.
            _filter = (obj) => filter((T)obj);
            return this;
        }

        public IEnumerable Build(IEnumerable items)
        {
            var collectionView = new DataGridCollectionView(items)
            {
                Filter = _filter
            };

            foreach (var (path, descending) in _sorting)
            {
                // Maps the flag onto ListSortDirection, e.g. ("Name", true) becomes a descending
                // sort on the Name path.
                DataGridSortDescription sortDescription = DataGridSortDescription.FromPath(path, descending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);
                collectionView.SortDescriptions.Add(sortDescription);
            }

            return collectionView;
        }

        public IDataCollectionViewWrapper BuildWrapped(IEnumerable items)
        {
            // The cast holds because Build returns a DataGridCollectionView; the three methods
            // below rely on the same fact.
            var collectionView = (DataGridCollectionView)Build(items);

            return new DataCollectionViewWrapper(collectionView);
        }

        public IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSorting(
            IEnumerable items, IEnumerable<string> inversedColumns)
        {
            var collectionView = (DataGridCollectionView)Build(items);

            return new DataCollectionViewWrapperCustomSorting(collectionView, inversedColumns);
        }

        public IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSortingForLeaderboards(
            IEnumerable items, IEnumerable<string> inversedColumns)
        {
            var collectionView = (DataGridCollectionView)Build(items);

            return new DataCollectionViewWrapperCustomSortingForLeaderboards(collectionView, inversedColumns);
        }

        public IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSortingForGamesFilter(
            IEnumerable items, IEnumerable<string> inversedColumns)
        {
            var collectionView = (DataGridCollectionView)Build(items);

            return new DataCollectionViewWrapperCustomSortingForGamesFilter(collectionView, inversedColumns);
        }

        /// <summary>
        /// Adapts the view to the model-side interface so that callers never touch Avalonia types;
        /// subclasses read the protected view to inspect its sort descriptions.
        /// </summary>
        private class DataCollectionViewWrapper : IDataCollectionViewWrapper
        {
            private ISubject<Func<object, bool>>? _filterChangedSubject;

            public DataCollectionViewWrapper(DataGridCollectionView collectionView)
            {
                CollectionView = collectionView;
            }

            protected DataGridCollectionView CollectionView { get; }

            public IEnumerable Items => CollectionView;

            public Func<object, bool>? Filter
            {
                get => CollectionView.Filter;
                set
                {
                    CollectionView.Filter = value;
                    // Published only after FilterChanged has been read, because the subject is
                    // created lazily there; an earlier set updates the view silently.
                    _filterChangedSubject?.OnNext(value);
                }
            }

            public IObservable<Func<object, bool>?> FilterChanged
            {
                get
                {
                    // Created on first read and then reused, so all subscribers share one subject,
                    // and values reach them through the main thread scheduler.
                    _filterChangedSubject ??= new ScheduledSubject<Func<object, bool>?>(RxApp.MainThreadScheduler);
                    return _filterChangedSubject;
                }
            }

            /// <summary>
            /// Each read builds a new observable that attaches to the view's event on subscribe and
            /// detaches when the subscription is disposed.
            /// </summary>
            public IObservable<NotifyCollectionChangedEventArgs> CollectionChanged =>
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => CollectionView.CollectionChanged += h,
                        h => CollectionView.CollectionChanged -= h)
                    .Select(e => e.EventArgs);

            /// <summary>
            /// Virtual so that the custom sorting wrapper can replace this raw stream with one that
            /// hides its own direction flips.
            /// </summary>
            public virtual IObservable<NotifyCollectionChangedEventArgs> SortDescriptionsCollectionChanged =>
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => CollectionView.SortDescriptions.CollectionChanged += h,
                        h => CollectionView.SortDescriptions.CollectionChanged -= h)
                    .Select(e => e.EventArgs);

            public void Refresh()
            {
                CollectionView.Refresh();
            }

            /// <summary>
            /// Returns a snapshot array; later sort changes do not alter it.
            /// </summary>
            public IReadOnlyCollection<IDataSortDescription> GetSortDescriptions() =>
                CollectionView.SortDescriptions.Select(sd => new DataSortDescription(sd)).ToArray();
        }

        private class DataCollectionViewWrapperCustomSortingForGamesFilter : DataCollectionViewWrapperCustomSorting
        {
            public DataCollectionViewWrapperCustomSortingForGamesFilter(
                DataGridCollectionView collectionView, IEnumerable<string> inversedColumns)
                : base(collectionView, inversedColumns)
            {
            }

            /// <summary>
            /// Removes the suffixes wherever they occur, e.g. "Points.Margin" becomes "Points", so
            /// all variants of a column count as one column for the inversion and same-column
            /// checks.
            /// </summary>
            protected override string GetColumnName(string propertyPath) =>
                propertyPath
                    ?.Replace(".TargetTeamTotal", string.Empty)
                    ?.Replace(".OpponentTeamTotal", string.Empty)
                    ?.Replace(".Margin", string.Empty);
        }

        private class DataCollectionViewWrapperCustomSortingForLeaderboards : DataCollectionViewWrapperCustomSorting
        {
            public DataCollectionViewWrapperCustomSortingForLeaderboards(
                DataGridCollectionView collectionView, IEnumerable<string> inversedColumns)
                : base(collectionView, inversedColumns)
            {
            }

            /// <summary>
            /// For example, "Goals.PerGame" and "Goals.Total" both become "Goals".
            /// </summary>
            protected override string GetColumnName(string propertyPath) =>
                propertyPath
                    ?.Replace(".Total", string.Empty)
                    ?.Replace(".PerGame", string.Empty);
        }

        private class DataCollectionViewWrapperCustomSorting : DataCollectionViewWrapper, IDataCollectionViewWrapperCustomSorting
        {
            /// <summary>
            /// Holds column names as GetColumnName returns them, so entries must be the stripped
            /// names, not full paths.
            /// </summary>
            private readonly HashSet<string> _inversedColumnsSet;
            private ISubject<NotifyCollectionChangedEventArgs>? _sortDescriptionsCollectionChangedSubject;
            /// <summary>
            /// Column name of the sort path added before the latest one; it separates a sort on a
            /// new column from a repeat on the same column.
            /// </summary>
            private string _previousMainSorting;
            /// <summary>
            /// True only while SwapSortingDirection removes a description, so that the Remove event
            /// is neither handled nor forwarded.
            /// </summary>
            private bool _ignoreChanges;

            public DataCollectionViewWrapperCustomSorting(
                DataGridCollectionView collectionView, IEnumerable<string> inversedColumns)
                : base(collectionView)
            {
                _inversedColumnsSet = inversedColumns.ToHashSet();

                var sortDescriptionsChange =
                    Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                            h => CollectionView.SortDescriptions.CollectionChanged += h,
                            h => CollectionView.SortDescriptions.CollectionChanged -= h)
                        .Select(e => e.EventArgs);

                // Subscribed ahead of the handler below, so the previous-column value is updated
                // before an Add is judged; the StartWith seed is the view's current primary path,
                // or null when the view is unsorted.
                sortDescriptionsChange
                    .Where(e => e.Action is NotifyCollectionChangedAction.Add)
                    .Select(e => e.NewItems!.OfType<DataGridSortDescription>().First().PropertyPath)
                    .StartWith(CollectionView.SortDescriptions.FirstOrDefault()?.PropertyPath)
                    .CombineWithPrevious()
                    .Subscribe(e => _previousMainSorting = GetColumnName(e.Previous));

                sortDescriptionsChange
                    .Where(_ => !_ignoreChanges)
                    .Subscribe(OnSortDescriptionsCollectionChanged);
            }

            /// <summary>
            /// Read on every Add: when a column's inversed status equals this flag, the newly added
            /// direction is flipped.
            /// </summary>
            public bool IsAscendingDefault { get; set; }

            public bool IsSortedByInversedColumn
            {
                get
                {
                    var sortDescription = CollectionView.SortDescriptions.FirstOrDefault();
                    // Only the primary (first) sort description counts.
                    return sortDescription is not null && IsPathOfInversedColumn(sortDescription.PropertyPath);
                }
            }

            public override IObservable<NotifyCollectionChangedEventArgs> SortDescriptionsCollectionChanged
            {
                get
                {
                    // Created lazily like FilterChanged, so changes handled before the first read
                    // are not published.
                    _sortDescriptionsCollectionChangedSubject ??= new ScheduledSubject<NotifyCollectionChangedEventArgs>(RxApp.MainThreadScheduler);
                    return _sortDescriptionsCollectionChangedSubject;
                }
            }

            protected virtual string GetColumnName(string propertyPath) => propertyPath;

            /// <summary>
            /// Forwards a change as it is unless it is the Add of the only sort, on a new column,
            /// whose inversed status equals IsAscendingDefault; that Add is flipped instead.
            /// Example: IsAscendingDefault is false and a non-inversed "Points" sort is added after
            /// "Name", so its direction is reversed.
            /// </summary>
            private void OnSortDescriptionsCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                var sortDescription = e?.NewItems?.OfType<DataGridSortDescription>().FirstOrDefault();

                if (e!.Action != NotifyCollectionChangedAction.Add ||
                    _previousMainSorting == GetColumnName(sortDescription!.PropertyPath) ||
                    CollectionView.SortDescriptions.Count > 1 ||
                    IsPathOfInversedColumn(sortDescription.PropertyPath) && !IsAscendingDefault ||
                    !IsPathOfInversedColumn(sortDescription.PropertyPath) && IsAscendingDefault)
                {
                    _sortDescriptionsCollectionChangedSubject?.OnNext(e);
                }
                else
                {
                    SwapSortingDirection(sortDescription);
                }
            }

            private void SwapSortingDirection(DataGridSortDescription sortDescription)
            {
                DataGridSortDescription desc = DataGridSortDescription.FromPath(sortDescription.PropertyPath, sortDescription.Direction == System.ComponentModel.ListSortDirection.Descending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending);
                // The index is taken before Remove so that the flipped description returns to the
                // same position.
                var index = CollectionView.SortDescriptions.IndexOf(sortDescription);

                try
                {
                    _ignoreChanges = true;
                    // The flag is cleared in finally, so a Remove that throws cannot leave later
                    // changes ignored.
                    CollectionView.SortDescriptions.Remove(sortDescription);
                }
                finally
                {
                    _ignoreChanges = false;
                }

                // This Insert raises an Add outside the ignore window; its column equals the
                // previous one, so it is forwarded rather than flipped again.
                CollectionView.SortDescriptions.Insert(index, desc);
            }

            private bool IsPathOfInversedColumn(string propertyPath) =>
                _inversedColumnsSet.Contains(GetColumnName(propertyPath));
        }
    }
}
