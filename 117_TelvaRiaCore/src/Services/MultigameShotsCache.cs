/*
 * Caches the latest multigame heat-map shots and serves them, optionally narrowed by filters
 * evaluated locally. The constructor subscribes to two streams of the applied-filter provider. A
 * shots-loaded message replaces the cache with the new shots, and a team-filter change empties it.
 * Both paths go through UpdateData, which stores a copy and then signals DataUpdated. Readers call
 * GetAllShots or GetFilteredShotsWithIgnoredFilter; the latter reads the current composite filter
 * from the tag-reports provider at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.StateProviders;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Model.Services;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Extensions;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.Utilities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Common;
using System.Reactive.Linq;
using TelvaRia.Data.Services;

namespace TelvaRia.Core.Services;

/// <summary>
/// MultigameShotsCache class.
/// </summary>
public class MultigameShotsCache : IMultigameShotsCache, IDisposableParent, IDisposable
{
    /// <summary>
    /// Holds the subscriptions and any disposables added through AddChildDisposable; Dispose
    /// releases them all at once.
    /// </summary>
    private readonly CompositeDisposable _childDisposables = new();
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    /// <summary>
    /// Null until the first update; every reader treats null the same as an empty collection.
    /// </summary>
    private IReadOnlyCollection<HeatMapShot> _shotsData;
    /// <summary>
    /// Created lazily on the first read of DataUpdated, as a subject scheduled on the ReactiveUI
    /// main-thread scheduler; until then UpdateData finds it null and skips the notification.
    /// </summary>
    private ISubject<Unit> _dataUpdatedSubject;

    /// <summary>
    /// MultigameShotsCache constructor.
    /// </summary>
    /// <param name="appliedFilterStateProvider">instance of <see cref="IAppliedFilterStateProvider"/> interface.</param>
    /// <param name="tagReportsStateProvider">instance of <see cref="ITagReportsStateProvider"/> interface.</param>
    public MultigameShotsCache(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        ITagReportsStateProvider tagReportsStateProvider
    )
    {
        _tagReportsStateProvider = tagReportsStateProvider;

        //register to filter messages
        appliedFilterStateProvider.MultigameShotsLoaded
            .AsObservable(this)
            .SafeSubscribe(OnMultigameShotsLoaded)
            .DisposeWith(this);

        appliedFilterStateProvider.ApplyTeamFilter
            .AsObservable(this)
            .SafeSubscribe(_ => OnApplyTeamFilter())
            .DisposeWith(this);
    }

    /// <inheritdoc />
    public void AddChildDisposable(IDisposable disposable)
    {
        _childDisposables.Add(disposable);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _childDisposables.Dispose();
    }

    /// <inheritdoc />
    public IObservable<Unit> DataUpdated => _dataUpdatedSubject ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

    private void OnMultigameShotsLoaded(IReadOnlyCollection<HeatMapShot> shotsData)
    {
        UpdateData(shotsData);
    }

    private void OnApplyTeamFilter()
    {
        // Passes an empty collection rather than null, so the cache reads as empty and subscribers
        // are still notified.
        UpdateData([]);
    }

    /// <inheritdoc />
    public IReadOnlyCollection<HeatMapShot> GetAllShots()
    {
        // Copies into a new array, so the caller's collection stays independent of the cache; a
        // null cache yields an empty collection.
        return _shotsData?.ToArray() ?? [];
    }

    /// <inheritdoc />
    public IReadOnlyCollection<HeatMapShot> GetFilteredShotsWithIgnoredFilter<TFilterToIgnore>()
        where TFilterToIgnore : IDataFilter
    {
        if (_shotsData is null || !_shotsData.Any())
        {
            return [];
        }

        // Filters are applied here only if they are active, available, tagged with
        // MGSCFilterAttribute, not server-side, and not exactly of type TFilterToIgnore; a
        // subclass of that type is still applied.
        ICompositeFilter compositeFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
        IDataFilter[] offlineFilters = compositeFilter.GetActiveAndAvailableFilters<MGSCFilterAttribute>()
            .Where(filter => !filter.IsServerFilter && filter.GetType() != typeof(TFilterToIgnore))
            .ToArray();

        // With no local filters the cached array itself is returned; otherwise a shot survives
        // only if no filter reports it as filtered, e.g. with two filters a shot flagged by either
        // one is dropped.
        return !offlineFilters.Any()
            ? _shotsData
            : _shotsData
                .Where(shot => offlineFilters.All(f => !f.FilterPredicate.IsFiltered(shot)))
                .ToArray();
    }

    /// <inheritdoc />
    public void ClearCache()
    {
        // Unlike UpdateData, this empties the cache without raising DataUpdated.
        _shotsData = [];
    }

    /// <summary>
    /// Updates cached shots data and raises <see cref="DataUpdated"/> event.
    /// </summary>
    /// <param name="shotsData">New shots data.</param>
    private void UpdateData(IReadOnlyCollection<HeatMapShot> shotsData)
    {
        _shotsData = shotsData?.ToArray() ?? [];
        _dataUpdatedSubject?.OnNext(Unit.Default);
    }
}
