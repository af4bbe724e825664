/*
 * Backs a report grid. It keeps one flat SourceList of report rows and a sorted, filtered view
 * over it. Expanding a row into players or play types adds child rows to that same list, and
 * collapsing it removes them. Rows marked IsPartial first fetch their details through the details
 * provider, under a cancellation token that is replaced each time the list is cleared. The
 * constructor stores its services and builds the source, the view and their subscriptions, then
 * wires options, comparison, offline filter and team-filter handling. Reorder renumbers rows and
 * refreshes the view after replacements, expansions, option changes and newly added sort
 * descriptions.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public abstract class ReportsSetViewModelBase : ViewModelBase
    {
        #region Private fields
        
        /// <summary>
        /// Assigns sort order numbers and display numbers to rows; used by Reorder and by the
        /// view's FilterChanged handler.
        /// </summary>
        private readonly IReportRowsSortingStrategy _sortingStrategy;
        private readonly IDataCollectionViewBuilderFactory _dataCollectionViewBuilderFactory;
        private readonly ITagReportsStateProvider _tagReportsStateProvider;
        private readonly IPerformanceCounterFactory _performanceCounterFactory;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Used only to post Reorder after child rows are added, so the reorder runs after the
        /// current expansion handler finishes.
        /// </summary>
        private readonly IDispatcher _dispatcher;
        
        /// <summary>
        /// Passed to BuildWrappedWithCustomSorting; the view reports through
        /// IsSortedByInversedColumn whether its current sort is on one of these paths, and Reorder
        /// copies that into the strategy's InverseDisplayNumbers.
        /// </summary>
        private readonly IReadOnlyCollection<string> _inversedColumnsSet = new[]
        {
            "Order.Turnover",
            "Order.TurnoverPercentage",
            "Order.ShotMiss",
            "Order.Shot2Miss",
            "Order.Shot3Miss",
            "Order.FtMiss",
            "Order.Stolen",
            "Order.Blocked",
            "Order.Foul"
        };
        
        private string? _message;
        private bool _areStatsColumnsVisible;
        private bool _areShotTypeColumnsVisible;
        /// <summary>
        /// Null until the first Clear of ReportRowsSource, so detail loads started before that get
        /// the default token and cannot be cancelled; afterwards it is replaced on every Clear.
        /// </summary>
        private CancellationTokenSource? _detailsLoadCancelTokenSrc;
        
        #endregion Private fields

        #region Private methods

        /// <summary>
        /// The token source is not registered with DisposeWith, so it is disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _detailsLoadCancelTokenSrc?.Dispose();
        }
        
        #endregion Private methods
        
        #region Constructors and destructors

        /// <summary>
        /// IsSortingEnabled must be set before InitializeReportRows, which reads it to choose the
        /// default sort column. Options is assigned only afterwards, so nothing in
        /// InitializeReportRows may call Reorder synchronously, since Reorder reads
        /// Options.SelectedViewOption.
        /// </summary>
        protected ReportsSetViewModelBase(
            IReportsSetServicesFacade reportsSetServicesFacade,
            IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
            IAppliedFilterStateProvider appliedFilterStateProvider,
            ITagReportsStateProvider tagReportsStateProvider,
            ITaggingViewModelFactory viewModelFactory,
            IPerformanceCounterFactory performanceCounterFactory,
            IMessageBoxService messageBoxService,
            string key,
            string name,
            IReadOnlyCollection<TagPlaceholder>? selectedTags,
            IDispatcher? dispatcher = null,
            bool isOfflineFilterAvailable = false,
            bool isComparisonAvailable = true,
            bool isSortingEnabled = true,
            string? defaultSortingColumn = null)
        {
            // The factory receives this instance; the provider is disposed together with it.
            DataProvider = reportsSetServicesFacade.DataProviderFactory.GetDataProvider(this);
            DataProvider.DisposeWith(this);
            ReportLineViewModelFactory = reportsSetServicesFacade.ReportLineViewModelFactory;
            ReportDetailsProvider = reportsSetServicesFacade.ReportDetailsProvider;
            _sortingStrategy = reportsSetServicesFacade.SortingStrategy;
            _dataCollectionViewBuilderFactory = dataCollectionViewBuilderFactory;
            _tagReportsStateProvider = tagReportsStateProvider;
            _performanceCounterFactory = performanceCounterFactory;
            _messageBoxService = messageBoxService;
            // Falls back to the Avalonia UI thread dispatcher when none is injected.
            _dispatcher = dispatcher ?? Dispatcher.UIThread;
            Key = key;
            Name = name;
            SelectedTags = selectedTags;
            // Defaults that subclasses can change through the protected setters.
            IsDetailsLoadLazy = false;
            IsSortingEnabled = isSortingEnabled;
            IsColumnsReorderingEnabled = true;

            IsDisplayNumberVisible = false;
            IsDisplayNumberSortable = false;

            IsPossessionPercentageVisible = false;
            IsAdditionalStatsVisible = false;
            AreStatsColumnsVisible = true;
            AreShotTypeColumnsVisible = false;

            // Creates ReportRowsSource and ReportRowsView; both must exist before the
            // subscriptions below, which use them.
            InitializeReportRows(defaultSortingColumn);

            Options = viewModelFactory.GetOptionsViewModel();
            Options.DisposeWith(this);
            // WhenAnyValue also emits the current value on subscription, so Reorder runs once here
            // against the still-empty source; each later change of view option renumbers the rows.
            Options.WhenAnyValue(f => f.SelectedViewOption).SafeSubscribe(_ => Reorder()).DisposeWith(this);

            Comparison = viewModelFactory.GetComparisonViewModel(isComparisonAvailable);
            Comparison.DisposeWith(this);

            OfflineFilter = viewModelFactory.GetOfflineFilterViewModel(isOfflineFilterAvailable);
            OfflineFilter.DisposeWith(this);
            // Re-applies the minimum-possessions predicate when the count or the filter's sender
            // changes, but only while the offline filter is available.
            OfflineFilter.WhenAny(f => f.MinPossessionsCount, f => f.Sender)
                .Where(f => f.IsAvailable && ReportRowsView != null)
                .SafeSubscribe(_ => OnOfflineFilterChanged())
                .DisposeWith(this);

            // Null filter applications are dropped; each team selection is paired with the
            // previous one and passed as (Item1, Item2) to the old and new parameters.
            appliedFilterStateProvider.ApplyTeamFilter
                .AsObservable(this)
                .Where(args => args != null)
                .Select(args => args.Filter.ToTeamSelection())
                .CombineWithPrevious()
                .SafeSubscribe(v => OnTeamSelectionChanged(v.Item1, v.Item2))
                .DisposeWith(this);
        }
        
        #endregion Constructors and destructors
        
        #region Properties
        public abstract bool IsReadOnly { get; }
        public IReportSetDataProvider DataProvider { get; }
        protected IReportDetailsProvider ReportDetailsProvider { get; }
        protected IReportLineViewModelFactory ReportLineViewModelFactory { get; }
        public string Key { get; }
        public string Name { get; }
        /// <summary>
        /// When true, ReplaceAllRows expands the players of the first row after loading, if that
        /// row is not already expanded.
        /// </summary>
        public bool ExpandOnLoad { get; set; }

        public bool IsDetailsLoadLazy { get; protected set; }

        public bool IsSortingEnabled { get; }

        public bool IsColumnsReorderingEnabled { get; protected set; }

        public bool IsDisplayNumberVisible { get; protected set; }
        public bool IsDisplayNumberSortable { get; protected set; }
        public bool IsPossessionPercentageVisible { get; protected set; }
        public bool IsAdditionalStatsVisible { get; protected set; }

        public bool AreStatsColumnsVisible
        {
            get => _areStatsColumnsVisible;
            protected set => this.RaiseAndSetIfChanged(ref _areStatsColumnsVisible, value);
        }

        public bool AreShotTypeColumnsVisible
        {
            get => _areShotTypeColumnsVisible;
            protected set => this.RaiseAndSetIfChanged(ref _areShotTypeColumnsVisible, value);
        }

        /// <summary>
        /// Holds the root rows and every currently shown child row in one flat list; child rows are
        /// added and removed as rows expand and collapse.
        /// </summary>
        public SourceList<IReportRow> ReportRowsSource { get; private set; }
        
        /// <summary>
        /// Sorted and filtered view built over a main-thread bound copy of ReportRowsSource.
        /// </summary>
        public IDataCollectionViewWrapperCustomSorting ReportRowsView { get; private set; }
        
        public IReadOnlyCollection<TagPlaceholder>? SelectedTags { get; }

        public IReportsSetOptionsViewModel Options { get; }

        public IReportsSetComparisonViewModel Comparison { get; }

        public bool HasComparison => Comparison.HasComparison;

        public IReportsSetOfflineFilterViewModel OfflineFilter { get; }

        public string? Message
        {
            get => _message;
            protected set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        /// <summary>
        /// Counts every row in the source, filtered or not; a property-changed notification is
        /// raised on each source change.
        /// </summary>
        public bool HasRows => ReportRowsSource.Items.Any();
        
        /// <summary>
        /// Counts only rows that pass the view's filter; refreshed on every CollectionChanged of
        /// the view.
        /// </summary>
        public bool HasVisibleRows => Pelberia.Helpers.Any(ReportRowsView.Items);

        #endregion Properties
        #region Public methods

        #endregion Public methods
        #region Protected methods

        /// <summary>
        /// The base accepts any filter setup; subclasses override this to reject some.
        /// </summary>
        public virtual bool ValidateFiltersSetup(ICompositeFilter compositeFilter) => true;
        
        /// <summary>
        /// Clearing first cancels detail loads for the old rows before the new ones are added.
        /// </summary>
        public void ReplaceAllRows(TaggingReport reportData)
        {
            ReportRowsSource.Clear();
            // An empty report leaves the source empty, and then ExpandOnLoad has no row to act on.
            if (reportData.Any())
                ReportRowsSource.AddRange(ReportLineViewModelFactory.CreateRootRows(reportData));
            // Setting IsPlayerExpanded here goes through the expansion subscriptions, so a partial
            // first row starts a details load instead of showing children at once.
            if (ExpandOnLoad && ReportRowsSource.Items.Any())
                ExpandPlayersIfRowCollapsed(ReportRowsSource.Items.First());
            
            Reorder();
        }

        /// <summary>
        /// Finds the first root row whose Expression equals the tag, removes it and its children,
        /// and puts an empty row in its place. For example, a matching root row at index 3 is
        /// replaced by the empty row at index 3; with no match the empty row is appended.
        /// </summary>
        public void ReplaceRowInReportWithEmptyRow(TagPlaceholder tagToReplace)
        {
            var replaceableRow = ReportRowsSource.Items
                .Where(row => row.ParentRow == null)
                .FirstOrDefault(row => tagToReplace.Equals(row.Expression));

            int? replacementIndex = null;
            if (replaceableRow is not null)
            {
                replacementIndex = Pelberia.Helpers.IndexOf(ReportRowsSource.Items, replaceableRow);
                RemoveRowFromReportBase(replaceableRow);
            }

            var emptyRow = ReportLineViewModelFactory.CreateEmptyRow(tagToReplace);
            if (replacementIndex is not null)
                ReportRowsSource.Insert(replacementIndex.Value, emptyRow);
            else
                ReportRowsSource.Add(emptyRow);
        }

        /// <summary>
        /// The base ignores reportData and only renumbers; subclasses override this to merge rows.
        /// </summary>
        public virtual void JoinRows(TaggingReport reportData) => Reorder();

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Removes the row and then all of its Children, whether they are shown or not. The caller
        /// must pass a row.
        /// </summary>
        protected void RemoveRowFromReportBase(IReportRow? reportRow)
        {
            RemoveFromReportsSource(reportRow);
            if (reportRow!.Children is not null && reportRow.Children.Any())
                RemoveFromReportsSource(reportRow.Children);
        }

        /// <summary>
        /// Uses the view's first sort description, so the view must have at least one; First throws
        /// otherwise. Sort order numbers go on every source row, but display numbers go only on
        /// rows that pass the filter, and only when the display number is visible.
        /// </summary>
        protected void Reorder()
        {
            var sort = ReportRowsView.GetSortDescriptions().First();
            var propertyName = sort.PropertyPath;
            var sortingDescending = sort.Descending;
            _sortingStrategy.SetSortOrderNumbers(ReportRowsSource.Items, propertyName,
                Options.SelectedViewOption, sortingDescending);
            if (IsDisplayNumberVisible)
            {
                var reportRows = ReportRowsView.Items.OfType<IReportRow>();
                _sortingStrategy.InverseDisplayNumbers = ReportRowsView.IsSortedByInversedColumn;
                _sortingStrategy.SetDisplayNumbers(reportRows);
            }
            ReportRowsView.Refresh();
        }

        private void InitializeReportRows(string? defaultSortingColumn)
        {
            ReportRowsSource = new SourceList<IReportRow>();

            // Binds the source on the main-thread scheduler into the collection the view is built
            // on; each change raises HasRows.
            ReportRowsSource.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out var observableViewModelCollection)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(HasRows)))
                .DisposeWith(this);

            // A Clear of the source is used to cancel detail loads belonging to the old rows.
            ReportRowsSource.Connect()
                .Where(changes => changes.Any(c => c.Reason == ListChangeReason.Clear))
                .SafeSubscribe(_ => OnReportRowsCleared())
                .DisposeWith(this);

            var viewBuilder = _dataCollectionViewBuilderFactory.GetBuilder();
            // Without an explicit column, the rows sort on Possessions when sorting is enabled and
            // on ArbitraryOrderNumber otherwise.
            defaultSortingColumn ??= IsSortingEnabled ? "Possessions" : "ArbitraryOrderNumber";

            var orderFieldFullName = ReportsCollectionViewHelper.GetReportsOrderFieldFullName(defaultSortingColumn);
            ReportRowsView = viewBuilder
                .WithSorting(orderFieldFullName, IsSortingEnabled)
                .BuildWrappedWithCustomSorting(observableViewModelCollection, _inversedColumnsSet);

            // After a filter change only the display numbers are recomputed for the rows still
            // visible; sort order numbers are left as they were.
            ReportRowsView.FilterChanged
                .Where(_ => IsDisplayNumberVisible)
                .SafeSubscribe(_ =>
                {
                    var reportRows = ReportRowsView.Items.OfType<IReportRow>();
                    _sortingStrategy.SetDisplayNumbers(reportRows);
                })
                .DisposeWith(this);

            // Only sort-description changes that add items trigger a renumber, dispatched at
            // Normal priority.
            ReportRowsView.SortDescriptionsCollectionChanged
                .Where(e => e.NewItems is not null && Pelberia.Helpers.Any(e.NewItems))
                .SubscribeDispatched(_ => Reorder(), DispatcherPriority.Normal, true)
                .DisposeWith(this);

            ReportRowsView.CollectionChanged
                .Subscribe(_ => this.RaisePropertyChanged(nameof(HasVisibleRows)))
                .DisposeWith(this);

            // Tracks IsPlayTypeExpanded on every row in the source, child rows included; the
            // emitted value is the row itself.
            var rootLevelChildrenExpansionChanged = ReportRowsSource.Connect()
                .WhenPropertyChanged(e => e.IsPlayTypeExpanded)
                .Select(e => e.Sender);

            // Non-partial rows are expanded or collapsed synchronously against their root, which
            // is ParentRow, or the row itself for a root row.
            rootLevelChildrenExpansionChanged
                .Where(r => !r.IsPartial)
                .SafeSubscribe(r => OnPlayTypeExpanded(r, r.ParentRow ?? r))
                .DisposeWith(this);

            // Partial rows react only when they are expanded; collapsing a partial row needs no
            // handling because it has no child rows shown.
            rootLevelChildrenExpansionChanged
                .Where(r => r.IsPartial && r.IsPlayTypeExpanded)
                .SafeSubscribeAsync(OnPartialReportPlayTypeExpanded)
                .DisposeWith(this);

            var rootLevelPlayersExpansionChanged = ReportRowsSource.Connect()
                .WhenPropertyChanged(e => e.IsPlayerExpanded)
                .Select(e => e.Sender);

            // Non-partial rows with a single player are not split into player rows.
            rootLevelPlayersExpansionChanged
                .Where(r => !r.IsPartial && r.HasMultiplePlayers)
                .SafeSubscribe(r => OnPlayerExpanded(r, r.ParentRow ?? r))
                .DisposeWith(this);

            rootLevelPlayersExpansionChanged
                .Where(r => r.IsPartial && r.IsPlayerExpanded)
                .SafeSubscribeAsync(OnPartialReportPlayerExpanded)
                .DisposeWith(this);
        }

        /// <summary>
        /// The setter lets a failed or cancelled load reset IsPlayTypeExpanded.
        /// </summary>
        private Task OnPartialReportPlayTypeExpanded(IReportRow viewModel) =>
            LoadReportDetailsAndExpand(viewModel, value => { viewModel.IsPlayTypeExpanded = value; });

        /// <summary>
        /// Chooses which children of the root to show and hide from both flags. For example,
        /// expanding play types while players are already expanded hides the collapsed-play-type
        /// player rows and shows the expanded play-type-player rows. Collapsing play types reverses
        /// this, or only hides the play-type rows when players are not expanded.
        /// </summary>
        private void OnPlayTypeExpanded(IReportRow viewModel, IReportRow rootViewModel)
        {
            var rowsToShow = Array.Empty<IReportRow>();
            var rowsToHide = Array.Empty<IReportRow>();

            if (!viewModel.IsPlayTypeExpanded)
            {
                rowsToHide = viewModel.IsPlayerExpanded 
                    ? rootViewModel.Children.GetExpandedPlayTypePlayerChildren(viewModel) 
                    : rootViewModel.Children.GetCollapsedPlayerPlayTypeChildren(viewModel);
                if (viewModel.IsPlayerExpanded)
                {
                    rowsToShow = rootViewModel.Children.GetCollapsedPlayTypePlayerChildren(viewModel);
                }
            }
            else
            {
                if (viewModel.IsPlayerExpanded)
                {
                    rowsToHide = rootViewModel.Children.GetCollapsedPlayTypePlayerChildren(viewModel);
                }
                rowsToShow = viewModel.IsPlayerExpanded 
                    ? rootViewModel.Children.GetExpandedPlayTypePlayerChildren(viewModel) 
                    : rootViewModel.Children.GetCollapsedPlayerPlayTypeChildren(viewModel);
            }
            
            foreach (var rowToShow in rowsToShow)
            {
                rowToShow.IsVisible = true;
            }
            // Hidden rows have their flags reset before they are removed, while they are still in
            // ReportRowsSource.
            foreach (var rowToHide in rowsToHide)
            {
                rowToHide.IsPlayTypeExpanded = false;
                rowToHide.IsPlayerExpanded = false;
                rowToHide.IsVisible = false;
            }

            // Flags and the player are set on the rows to show before they are added to the
            // source.
            rowsToShow.DoNow(row => rootViewModel.Children.SetPlayerIfSingle(row));
            SetRowsPlayTypeChildrenFlag(rowsToShow, rootViewModel.Children);
            AddSubItemsToReportRows(viewModel, rowsToShow);
            RemoveSubItemsFromReportRows(rowsToHide);
            // When both flags are now off, the row keeps no ImmediateChildren.
            ClearImmediateChildrenIfCollapsed(viewModel);
        }

        private Task OnPartialReportPlayerExpanded(IReportRow viewModel) =>
            LoadReportDetailsAndExpand(viewModel, value => { viewModel.IsPlayerExpanded = value; });

        /// <summary>
        /// Mirrors OnPlayTypeExpanded with the roles of the two flags swapped; it does not call
        /// SetPlayerIfSingle, and it adds and removes rows before setting the play-type flag.
        /// </summary>
        private void OnPlayerExpanded(IReportRow viewModel, IReportRow rootViewModel)
        {
            var rowsToShow = Array.Empty<IReportRow>();
            var rowsToHide = Array.Empty<IReportRow>();

            if (!viewModel.IsPlayerExpanded)
            {
                rowsToHide = viewModel.IsPlayTypeExpanded 
                    ? rootViewModel.Children.GetExpandedPlayTypePlayerChildren(viewModel) 
                    : rootViewModel.Children.GetCollapsedPlayTypePlayerChildren(viewModel);
                if (viewModel.IsPlayTypeExpanded)
                {
                    rowsToShow = rootViewModel.Children.GetCollapsedPlayerPlayTypeChildren(viewModel);
                }
            }
            else
            {
                if (viewModel.IsPlayTypeExpanded)
                {
                    rowsToHide = rootViewModel.Children.GetCollapsedPlayerPlayTypeChildren(viewModel);
                }
                rowsToShow = viewModel.IsPlayTypeExpanded
                    ? rootViewModel.Children.GetExpandedPlayTypePlayerChildren(viewModel) 
                    : rootViewModel.Children.GetCollapsedPlayTypePlayerChildren(viewModel);
            }
            
            foreach (var rowToShow in rowsToShow)
            {
                rowToShow.IsVisible = true;
            }
            foreach (var rowToHide in rowsToHide)
            {
                rowToHide.IsPlayTypeExpanded = false;
                rowToHide.IsPlayerExpanded = false;
                rowToHide.IsVisible = false;
            }
            AddSubItemsToReportRows(viewModel, rowsToShow);
            RemoveSubItemsFromReportRows(rowsToHide);
            SetRowsPlayTypeChildrenFlag(rowsToShow, rootViewModel.Children);
            ClearImmediateChildrenIfCollapsed(viewModel);
        }

        /// <summary>
        /// The token is captured before the await, so a later Clear cancels this load. A
        /// cancellation, timeout or HTTP failure resets the expanded flag; timeouts and HTTP
        /// failures also notify the user. Other exceptions propagate, and IsLoading is reset in
        /// every case.
        /// </summary>
        private async Task LoadReportDetailsAndExpand(IReportRow reportRow, Action<bool> expandedSetter)
        {
            var cancellationToken = _detailsLoadCancelTokenSrc?.Token ?? default;
            try
            {
                reportRow.IsLoading = true;
                // The performance counter is keyed by the current team filter state and by this
                // set's Key.
                var filterState = TeamFilterSelectionState.Create(_tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<TeamFilter>());
                var reportsCounter = _performanceCounterFactory.GetReportDetailsCounter(filterState, Key);
                await LoadReportDetailsAndExpandInternal(reportsCounter, reportRow, expandedSetter, cancellationToken);
            }
            catch (OperationCanceledException) when(cancellationToken.IsCancellationRequested)
            {
                expandedSetter(false);
            }
            catch (TimeoutException ex)
            {
                expandedSetter(false);
                await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load report data. Connection has timed out.");
            }
            catch (HttpRequestException ex)
            {
                expandedSetter(false);
                await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load report data.");
            }
            finally
            {
                reportRow.IsLoading = false;
            }
        }

        /// <summary>
        /// Details are applied only if the row is still in the source, because a Clear or removal
        /// during the await leaves it out, and only if the report has data. An empty report leaves
        /// the row partial with its flag still set.
        /// </summary>
        protected virtual async Task LoadReportDetailsAndExpandInternal(IReportsPerformanceCounter performanceCounter, IReportRow reportRow, Action<bool> expandedSetter, CancellationToken cancellationToken)
        {
            var report = await performanceCounter.ExecuteAndMeasure(() => ReportDetailsProvider.GetReportDetails(reportRow, cancellationToken));
            if (ReportRowsSource.Items.Contains(reportRow) && report.Any())
            {
                // IsPartial is cleared first, so setting the flag to true afterwards goes through
                // the synchronous expansion handlers rather than starting another load. The flag
                // is set to false before it is set to true, so that setting it to true is a
                // change.
                reportRow.IsPartial = false;
                expandedSetter(false);
                EnrichRowWithDetails(reportRow, report);
                expandedSetter(true);
            }
        }

        /// <summary>
        /// Copies the first built row into the existing instance, so the row stays the same object
        /// in the source and in the view.
        /// </summary>
        private void EnrichRowWithDetails(IReportRow row, TaggingReport reportData)
        {
            var rowWithDetails = ReportLineViewModelFactory.CreateRootRows(reportData).First();
            row.PopulateWith(rowWithDetails);
        }

        /// <summary>
        /// The new rows are appended at the end of the source, and their position comes from the
        /// posted Reorder. Nothing changes when there are no rows.
        /// </summary>
        private void AddSubItemsToReportRows(IReportRow viewModel, IReportRow[] rowsToShow)
        {
            if (rowsToShow.Length > 0)
            {
                viewModel.ImmediateChildren = rowsToShow;
                ReportRowsSource.AddRange(rowsToShow);
                _dispatcher.Post(() => Reorder(), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// HasPlayTypeChildren is computed once per row, and only while it is null. A value already
        /// set is kept.
        /// </summary>
        private void SetRowsPlayTypeChildrenFlag(IEnumerable<IReportRow> rowsToUpdate, IEnumerable<IReportRow> allRows)
        {
            foreach (var row in rowsToUpdate)
            {
                if (row is not null && row.HasPlayTypeChildren is null)
                    row.HasPlayTypeChildren = allRows.GetCollapsedPlayerPlayTypeChildren(row).Any();
            }
        }

        private void ClearImmediateChildrenIfCollapsed(IReportRow viewModel)
        {
            if (viewModel is { IsPlayerExpanded: not true, IsPlayTypeExpanded: not true })
                viewModel.ImmediateChildren = null;
        }

        private void RemoveSubItemsFromReportRows(IReportRow[] rowsToHide)
        {
            if (rowsToHide.Length > 0)
                RemoveFromReportsSource(rowsToHide);
        }

        /// <summary>
        /// Only a row with neither flag set is expanded, to players.
        /// </summary>
        private void ExpandPlayersIfRowCollapsed(IReportRow reportRow)
        {
            if (reportRow is { IsPlayerExpanded: not true, IsPlayTypeExpanded: not true })
            {
                reportRow.IsPlayerExpanded = true;
            }
        }
        
        #endregion Private methods
        #region Event Handlers

        /// <summary>
        /// The view's default ascending direction follows the Defensive flag of the new selection
        /// on every application. The comparison is cleared only when the selection actually differs
        /// from the previous one.
        /// </summary>
        private void OnTeamSelectionChanged(ITeamSelection oldTeamSelection, ITeamSelection newTeamSelection)
        {
            ReportRowsView.IsAscendingDefault = newTeamSelection.Defensive;
            if (!newTeamSelection.IsEqualTo(oldTeamSelection))
            {
                Comparison.Clear();
            }
        }

        /// <summary>
        /// Replaces the view filter with a predicate for the current minimum possessions count.
        /// </summary>
        private void OnOfflineFilterChanged()
        {
            var predicate = ReportsCollectionViewHelper.GetReportsFilteringPredicate(OfflineFilter.MinPossessionsCount);
            ReportRowsView.Filter = predicate;
        }

        /// <summary>
        /// The row's ImmediateChildren is reset; its child rows stay in the source.
        /// </summary>
        private void RemoveFromReportsSource(IReportRow? reportRow)
        {
            ReportRowsSource.Remove(reportRow!);
            if (reportRow!.ImmediateChildren is not null)
                reportRow.ImmediateChildren = null;
        }

        /// <summary>
        /// Removes all given rows in one change, then clears ImmediateChildren on any that had it.
        /// </summary>
        private void RemoveFromReportsSource(IEnumerable<IReportRow> reportRows)
        {
            ReportRowsSource.RemoveMany(reportRows);
            reportRows.Where(r => r.ImmediateChildren != null).DoNow(r => r.ImmediateChildren = null);
        }

        /// <summary>
        /// Cancels loads holding the old token, then creates a new source for later loads.
        /// Overrides must call this base method, or loads for old rows are not cancelled.
        /// </summary>
        protected virtual void OnReportRowsCleared()
        {
            _detailsLoadCancelTokenSrc?.Cancel();
            _detailsLoadCancelTokenSrc?.Dispose();
            _detailsLoadCancelTokenSrc = new CancellationTokenSource();
        }
        
        #endregion Event Handlers
    }
}
