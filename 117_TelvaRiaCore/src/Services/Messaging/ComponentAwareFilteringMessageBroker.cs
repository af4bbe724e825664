/*
 * Delivers filtering and refresh messages from shared state providers only to the component named
 * by ComponentName. Each of four incoming streams is paired with the latest current-view name.
 * When that view is this component, the message is republished through the matching subject.
 * Otherwise a pending flag is set. When CurrentView later switches to this component, each pending
 * flag triggers one republish, using the provider's current value rather than the message that
 * arrived while the component was hidden. ComponentName has to be set before the view-change
 * handler can react; the factory sets it right after resolution.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.Services.Messaging
{
    public class ComponentAwareFilteringMessageBroker : IComponentAwareFilteringMessageBroker
    {
        private readonly IAppliedFilterStateProvider _appliedFilterStateProvider;
        private readonly ITagReportsStateProvider
            _tagReportsStateProvider;

        /// <summary>
        /// Created lazily by the public properties; until one is read, the null-conditional OnNext
        /// calls discard messages.
        /// </summary>
        private ISubject<ICompositeFilter> _compositeFilterChangedSubject;
        private ISubject<Unit> _refreshDataSubject;
        private ISubject<TeamFilter> _applyTeamFilterSubject;
        private ISubject<IDataFilter> _applyFilterSubject;

        /// <summary>
        /// Booleans, not queues: any number of messages received while another view is shown
        /// collapse into one republish.
        /// </summary>
        private bool _compositeFilterQueued;
        private bool _refreshDataQueued;
        private bool _applyTeamFilterQueued;
        private bool _applyFilterQueued;

        private readonly CompositeDisposable _childDisposables = new CompositeDisposable();

        public ComponentAwareFilteringMessageBroker(IApplicationStateProvider appStateProvider,
            IAppliedFilterStateProvider appliedFilterStateProvider,
            ITagReportsStateProvider tagReportsStateProvider,
            IAuthenticationService authenticationService)
        {
            _appliedFilterStateProvider = appliedFilterStateProvider;
            _tagReportsStateProvider = tagReportsStateProvider;

            // WithLatestFrom drops source items that arrive before CurrentView has produced any
            // value.
            tagReportsStateProvider.CompositeFilter
                .AsObservable(this)
                .Where(filter => filter != null)
                .WithLatestFrom(appStateProvider.CurrentView.AsObservable(this),
                    (compositeFilter, currentComponentName) =>
                        new { compositeFilter, currentComponentName })
                .SafeSubscribe(args => OnCompositeFilterChange(args.compositeFilter, args.currentComponentName))
                .DisposeWith(this);

            tagReportsStateProvider.RefreshReports
                .AsObservable(this, false)
                .WithLatestFrom(appStateProvider.CurrentView.AsObservable(this),
                    (_, currentComponentName) => currentComponentName)
                .SafeSubscribe(OnRefreshData)
                .DisposeWith(this);

            appliedFilterStateProvider.ApplyTeamFilter
                .AsObservable(this, false)
                .WithLatestFrom(appStateProvider.CurrentView.AsObservable(this),
                    (teamFilterArgs, currentComponentName) =>
                        new { teamFilter = teamFilterArgs.Filter, currentComponentName })
                .SafeSubscribe(args => OnApplyTeamFilter(args.teamFilter, args.currentComponentName))
                .DisposeWith(this);

            appliedFilterStateProvider.ApplyFilter
                .AsObservable(this, false)
                .WithLatestFrom(appStateProvider.CurrentView.AsObservable(this),
                    (filter, currentComponentName) => new { filter, currentComponentName })
                .SafeSubscribe(args => OnApplyFilter(args.filter, args.currentComponentName))
                .DisposeWith(this);

            appStateProvider.CurrentView
                .AsObservable(this)
                .Where(view => ComponentName != null && view == ComponentName)
                .SafeSubscribe(_ => OnViewChangedToBrokersComponent())
                .DisposeWith(this);

            // A login marks a refresh as pending whatever the current view is, so it is delivered
            // on the next switch to this component.
            authenticationService.LoggedIn
                .SafeSubscribe(_ => _refreshDataQueued = true)
                .DisposeWith(this);
        }

        public string ComponentName { get; set; }

        /// <summary>
        /// ScheduledSubject on RxApp.MainThreadScheduler makes subscribers observe the messages on
        /// the UI thread.
        /// </summary>
        public IObservable<ICompositeFilter> CompositeFilterChanged =>
            _compositeFilterChangedSubject ??= new ScheduledSubject<ICompositeFilter>(RxApp.MainThreadScheduler);

        public IObservable<Unit> RefreshData =>
            _refreshDataSubject ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

        public IObservable<TeamFilter> ApplyTeamFilter =>
            _applyTeamFilterSubject ??= new ScheduledSubject<TeamFilter>(RxApp.MainThreadScheduler);

        public IObservable<IDataFilter> ApplyFilter =>
            _applyFilterSubject ??= new ScheduledSubject<IDataFilter>(RxApp.MainThreadScheduler);

        public void AddChildDisposable(IDisposable disposable) => _childDisposables.Add(disposable);

        /// <summary>
        /// Only disposes what was passed to AddChildDisposable.
        /// </summary>
        public void Dispose() => _childDisposables.Dispose();

        private void OnCompositeFilterChange(ICompositeFilter filter, string currentComponentName) =>
            HandleComponentDependentMessage(currentComponentName, ref _compositeFilterQueued,
                () => _compositeFilterChangedSubject?.OnNext(filter));

        private void OnRefreshData(string currentComponentName) =>
            HandleComponentDependentMessage(currentComponentName, ref _refreshDataQueued,
                () => _refreshDataSubject?.OnNext(Unit.Default));

        private void OnApplyTeamFilter(TeamFilter teamFilter, string currentComponentName) =>
            HandleComponentDependentMessage(currentComponentName, ref _applyTeamFilterQueued,
                () => _applyTeamFilterSubject?.OnNext(teamFilter));

        private void OnApplyFilter(IDataFilter filter, string currentComponentName) =>
            HandleComponentDependentMessage(currentComponentName, ref _applyFilterQueued,
                () => _applyFilterSubject?.OnNext(filter));

        /// <summary>
        /// Pending messages are replayed in a fixed order: composite filter, refresh, team filter,
        /// then applied filter.
        /// </summary>
        private void OnViewChangedToBrokersComponent()
        {
            if (_compositeFilterQueued)
            {
                DequeueCompositeFilterChange();
            }

            if (_refreshDataQueued)
            {
                DequeueRefreshData();
            }

            if (_applyTeamFilterQueued)
            {
                DequeueApplyTeamFilter();
            }

            if (_applyFilterQueued)
            {
                DequeueApplyFilter();
            }
        }

        private void DequeueCompositeFilterChange() =>
            DequeueMessage(ref _compositeFilterQueued,
                () => _compositeFilterChangedSubject?.OnNext(_tagReportsStateProvider.CompositeFilter
                    .GetCurrentOrDefault()));

        private void DequeueRefreshData() =>
            DequeueMessage(ref _refreshDataQueued, () => _refreshDataSubject?.OnNext(Unit.Default));

        private void DequeueApplyTeamFilter() =>
            DequeueMessage(ref _applyTeamFilterQueued,
                () => _applyTeamFilterSubject?.OnNext(_appliedFilterStateProvider.ApplyTeamFilter
                    .GetCurrentTeamFilter()));

        private void
            DequeueApplyFilter() => DequeueMessage(ref _applyFilterQueued,
            () => _applyFilterSubject?.OnNext(_appliedFilterStateProvider.ApplyFilter.GetCurrentOrDefault()));

        /// <summary>
        /// Example: ComponentName "Leaderboards" with current view "Reports" sets the flag and
        /// publishes nothing; a later switch to "Leaderboards" republishes through the dequeue
        /// path.
        /// </summary>
        private void HandleComponentDependentMessage(string currentComponentName, ref bool queuedFlag,
            Action publishAction)
        {
            if (currentComponentName != ComponentName)
            {
                queuedFlag = true;
                return;
            }

            publishAction();
        }

        /// <summary>
        /// The finally clears the flag even if publishing throws, so the same pending message is
        /// not replayed on every later switch.
        /// </summary>
        private void DequeueMessage(ref bool queuedFlag, Action publishAction)
        {
            try
            {
                publishAction();
            }
            finally
            {
                queuedFlag = false;
            }
        }

    }
}
