/*
 * Keeps a ListProxy's sort order in step with stored settings. RestoreSorting loads descriptions
 * through the read delegate and applies them. The first call also subscribes to the proxy's
 * SortingChanged event, so later changes are saved through the async write delegate. The
 * subscription is held in the inherited Disposables.
 */
using Pelberia.Client;
using Pelberia.Controls;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using ReactiveUI;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class ListProxySortingRestorer : ServiceBase
    {
        private readonly ListProxy _itemsProxy;
        private readonly Func<IList<SortDescription>?> _readSorting;
        private readonly Func<IList<SortDescription>, Task> _writeSortingAsync;
        private readonly ISchedulerProvider _schedulerProvider;
        /// <summary>
        /// Set on the first RestoreSorting call, so later calls reapply sorting without subscribing
        /// again.
        /// </summary>
        private bool _restoreApplied;

        public ListProxySortingRestorer(
            ListProxy itemsProxy,
            Func<IList<SortDescription>?> readSorting,
            Func<IList<SortDescription>, Task> writeSortingAsync,
            ISchedulerProvider schedulerProvider)
        {
            _itemsProxy = itemsProxy;
            _readSorting = readSorting;
            _writeSortingAsync = writeSortingAsync;
            _schedulerProvider = schedulerProvider;
        }

        public void RestoreSorting()
        {
            var sortDescriptions = _readSorting();
            SetSorting(sortDescriptions);

            if (!_restoreApplied)
            {
                _restoreApplied = true;
                // On the first call this subscription starts after SetSorting, so that restore is
                // not written back. A burst of changes within 50 ms yields one write of the final
                // order.
                Observable.FromEventPattern(h => _itemsProxy.SortingChanged += h
                    , h => _itemsProxy.SortingChanged -= h)
                    .Throttle(TimeSpan.FromMilliseconds(50), _schedulerProvider.CurrentThread)
                    .SubscribeAsync(async _ => await _writeSortingAsync(GetSorting()))
                    .DisposeWith(Disposables);
            }
        }

        private IList<SortDescription> GetSorting() => _itemsProxy.GetSortDescription()
            .Select(x => new SortDescription(x.PropertyName, x.Ascending))
            .ToList();

        private void SetSorting(IList<SortDescription>? sortDescriptions)
        {
            if (sortDescriptions == null)
                return;

            _itemsProxy.RemoveSorting();
            // Entries are applied last to first after RemoveSorting clears the old order: for
            // [Name, Date], Date is updated before Name.
            foreach (var sortDescription in sortDescriptions.Reverse())
            {
                _itemsProxy.UpdateSorting(sortDescription.PropertyName, sortDescription.Ascending);
            }
        }
    }
}
