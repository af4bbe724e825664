/*
 * Loads customer tags from a tag cache, narrows them by the season and team of a composite filter
 * and by an optional external predicate, and builds root tag view models from them. The full root
 * list is kept privately, and the bound SubTags list is rebuilt from it through a text prefix
 * filter, then sorted, given percentage calculations and given visibility flags. Loads start from
 * OnNavigatedTo or RefreshTagsCommand and both go through LoadTags. Reactive subscriptions rerun
 * sorting, filtering, percentage calculation and visibility updates whenever the matching property
 * changes, always against the current SubTags.
 */
using Pelberia;
using Serilog;
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using CustomerTag = TelvaRia.Model.Games.CustomerTag;
using SortDirection = TelvaRia.Core.Enums.SortDirection;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    public class CustomerTagsSelectionViewModel : ViewModelBase, ICustomerTagsSelectionViewModel, ICustomerTagsContainer
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ITagsCache _tagsCache;
        private readonly ITagsStateProvider _stateProvider;
        private readonly ICustomerTagVisitorFactory _visitorFactory;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Both visitors are created once in the constructor, and TagTypePercentage decides which
        /// of them RecalculatePercentages uses.
        /// </summary>
        private readonly ICustomerTagViewModelVisitor _parentTagCalcVisitor;
        private readonly ICustomerTagViewModelVisitor _subTagCalcVisitor;

        /// <summary>
        /// Unfiltered root tags from the last load; FilterTags rebuilds SubTags from this list, so
        /// text filtering never loses tags.
        /// </summary>
        private List<ICustomerTagViewModel> _allTags = new List<ICustomerTagViewModel>();
        private List<ICustomerTagViewModel> _subTags = new List<ICustomerTagViewModel>();
        private CustomerTagViewModel _selectedTag;
        private string _filterText;
        private bool _showPercentages;
        private bool _showPossessionsCount;
        private bool _isCustomerReportAccessible;
        private SortDirection _sortDirection;
        private TagTypePercentage _tagTypePercentage;
        private TagSortType? _tagSortType;
        private bool _showTagsPlaceholder;

        public CustomerTagsSelectionViewModel(
            ITagReportsStateProvider tagReportsStateProvider,
            IAuthenticationService authenticationService,
            ITagsCache tagsCache,
            ITagsStateProvider stateProvider,
            ICustomerTagVisitorFactory visitorFactory,
            IMessageBoxService messageBoxService,
            IScopeService scopeService)
        {
            _authenticationService = authenticationService;
            _tagsCache = tagsCache;
            _stateProvider = stateProvider;
            _visitorFactory = visitorFactory;
            _messageBoxService = messageBoxService;

            // Both flags start on, so newly loaded tags show percentages and possession counts
            // until the user turns them off.
            ShowPossessionsCount = true;
            ShowPercentages = true;

            AddTagCommand = ReactiveCommandFactory.Create(
                CanAddTag(),
                AddTag);

            // Disabled while busy; it reads the current composite filter at execution time and
            // passes true so the cache fetches the latest tags instead of returning cached ones.
            RefreshTagsCommand = ReactiveCommandFactory.CreateAsyncTask(
                this.WhenAnyValue(x => x.IsBusy).Select(isBusy => !isBusy),
                async () => await LoadTags(tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault(), true));

            _parentTagCalcVisitor = _visitorFactory.CreateParentTagCalculationVisitor();
            _subTagCalcVisitor = _visitorFactory.CreateSubTagsCalculationVisitor();

            ConfigureSubscriptions();
            IsCustomerReportAccessible = scopeService.HasCustomerTagsAccess();

            // The placeholder shows only when nothing is loading and there are no visible tags; it
            // is re-evaluated when either value changes, including each time SubTags is replaced
            // by sorting or filtering.
            this.WhenAnyValue(vm => vm.SubTags, vm => vm.IsBusy)
                .Subscribe(_ =>
                {
                    ShowTagsPlaceholder = !IsBusy && (SubTags == null || !SubTags.Any());
                })
                .DisposeWith(this);
        }

        public ICommand AddTagCommand { get; }

        public ICommand RefreshTagsCommand { get; }

        public List<ICustomerTagViewModel> SubTags
        {
            get => _subTags;
            private set => this.RaiseAndSetIfChanged(ref _subTags, value);
        }

        public CustomerTagViewModel SelectedTag
        {
            get => _selectedTag;
            set => this.RaiseAndSetIfChanged(ref _selectedTag, value);
        }

        protected bool IsCustomerReportAccessible
        {
            get => _isCustomerReportAccessible;
            private set => this.RaiseAndSetIfChanged(ref _isCustomerReportAccessible, value);
        }

        public string FilterText
        {
            get => _filterText;
            set => this.RaiseAndSetIfChanged(ref _filterText, value);
        }

        public bool ShowPercentages
        {
            get => _showPercentages;
            set => this.RaiseAndSetIfChanged(ref _showPercentages, value);
        }

        public bool ShowPossessionsCount
        {
            get => _showPossessionsCount;
            set => this.RaiseAndSetIfChanged(ref _showPossessionsCount, value);
        }

        public SortDirection SortDirection
        {
            get => _sortDirection;
            set => this.RaiseAndSetIfChanged(ref _sortDirection, value);
        }

        public TagTypePercentage TagTypePercentage
        {
            get => _tagTypePercentage;
            set => this.RaiseAndSetIfChanged(ref _tagTypePercentage, value);
        }

        public TagSortType? TagSortType
        {
            get => _tagSortType;
            set => this.RaiseAndSetIfChanged(ref _tagSortType, value);
        }

        public bool ShowTagsPlaceholder
        {
            get => _showTagsPlaceholder;
            set => this.RaiseAndSetIfChanged(ref _showTagsPlaceholder, value);
        }

        /// <summary>
        /// Returns null: the container has no possession count of its own.
        /// </summary>
        public int? PossessionsCount => null;

        /// <summary>
        /// Distinct possession IDs across every tag returned by the cache, taken before any season,
        /// team or external filtering.
        /// </summary>
        public IReadOnlyCollection<uint> AllPossessionEventsIds { get; private set; }

        /// <summary>
        /// Optional extra predicate applied after the season and team filters; null means no extra
        /// filtering.
        /// </summary>
        public Func<CustomerTag, bool> ExternalFilter { get; set; }

        /// <summary>
        /// Passed to the cache both when loading and when cancelling, so a cancel targets the wait
        /// started with the same token.
        /// </summary>
        public Type CacheSyncToken { get; set; }

        /// <summary>
        /// Clears the text filter first so a new navigation shows all matching tags, then loads
        /// without forcing a refresh, so the cache may return what it already holds.
        /// </summary>
        public async Task OnNavigatedTo(ICompositeFilter filter, ViewMode viewMode, bool rethrowOnCancel = false)
        {
            FilterText = string.Empty;
            await LoadTags(filter, false, rethrowOnCancel);
        }

        public void CancelLoadTags()
        {
            _tagsCache.CancelResultsWait(CacheSyncToken);
        }

        /// <summary>
        /// An empty or null filter lets every tag through; otherwise the match is a
        /// case-insensitive prefix match in the current culture, so "Pre" matches "press" but not
        /// "express".
        /// </summary>
        private bool IsFiltered(string text)
        {
            if (string.IsNullOrEmpty(FilterText))
            {
                return true;
            }

            return text.StartsWith(FilterText, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// ToParent selects the parent visitor and any other value selects the sub-tag visitor;
        /// placeholders are skipped, and a null collection does nothing.
        /// </summary>
        private void RecalculatePercentages(IReadOnlyCollection<ICustomerTagViewModel> tagViewModels, TagTypePercentage tagTypePercentages)
        {
            var calculationVisitor = tagTypePercentages == TagTypePercentage.ToParent
                ? _parentTagCalcVisitor
                : _subTagCalcVisitor;

            tagViewModels?.Where(subTag => !subTag.IsPlaceholder).DoNow(tag => calculationVisitor.Visit(tag, this));
        }

        /// <summary>
        /// A null filter returns the tags unchanged. Otherwise the season must match, and a team,
        /// when one is set, must be either the home or the away team. The result is materialised so
        /// it is not re-evaluated later.
        /// </summary>
        private IReadOnlyCollection<CustomerTag> GetFilteredCustomerTags(ICompositeFilter filter, IReadOnlyCollection<CustomerTag> customerTags)
        {
            if (filter == null)
            {
                return customerTags;
            }

            var teamFilter = filter.GetChildFilter<TeamFilter>();
            var filteredCustomerTags = customerTags.Where(p => p.SeasonId == teamFilter.SeasonId.Id);
            if (!teamFilter.TeamId.IsEmpty)
            {
                filteredCustomerTags = filteredCustomerTags.Where(
                    p => p.AwayTeamId == (string)teamFilter.TeamId || p.HomeTeamId == (string)teamFilter.TeamId);
            }

            if (ExternalFilter != null)
            {
                filteredCustomerTags = filteredCustomerTags.Where(ExternalFilter);
            }

            return filteredCustomerTags.ToArray();
        }

        /// <summary>
        /// Collects the selected tag together with its parents, reverses the order they are
        /// returned in, clones each filter and sends them to the builder with And and Or operators.
        /// The command only allows this when SelectedTag is not null.
        /// </summary>
        private void AddTag()
        {
            AddMultipleTagsArgs arg = new AddMultipleTagsArgs(
                SelectedTag.GetCustomerTagModelWithParents().Reverse()
                    .Select(t => t.CloneFilter()).ToArray(),
                LogicalOperator.And, LogicalOperator.Or);
            _stateProvider.AddMultipleTagsToBuilder.Send(arg);
        }

        private IObservable<bool> CanAddTag()
        {
            return this.WhenAnyValue(vm => vm.SelectedTag)
                .Select(selectedTag => selectedTag != null);
        }

        private void ConfigureSubscriptions()
        {
            // Fires when either sorting property changes, and the current pair is passed to Sort
            // together.
            this.WhenAny(p => p.SortDirection, p => p.TagSortType, (sortDirection, sortType) => (sortDirection: sortDirection.Value, sortType: sortType.Value))
                .SafeSubscribe(sorting => Sort(sorting.sortDirection, sorting.sortType));

            // Throttling waits until typing pauses for 250 ms. Throttle emits on a background
            // scheduler, so results are moved back to the main thread before SubTags is replaced.
            this.WhenValueChanged(x => x.FilterText)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .ObserveOn(RxApp.MainThreadScheduler)
                .SafeSubscribe(FilterTags);

            this.WhenAnyValue(vm => vm.TagTypePercentage)
                .SafeSubscribe(tagTypePercentage => RecalculatePercentages());

            this.WhenAnyValue(vm => vm.ShowPercentages)
                .SafeSubscribe(showPercentages => TogglePercentageVisibility());

            this.WhenAnyValue(vm => vm.ShowPossessionsCount)
                .SafeSubscribe(showPossessionsCount => TogglePossessionsCountVisibility());
        }

        /// <summary>
        /// Does nothing before the first successful load. A new list drops placeholders and tags
        /// whose text fails the prefix test, and sorting, flags and percentages are then applied to
        /// it again, because _allTags keeps the order the tree factory built.
        /// </summary>
        private void FilterTags(string filterText)
        {
            if (!_allTags.Any())
            {
                return;
            }

            SubTags = _allTags
                .Where(tag => !tag.IsPlaceholder && IsFiltered(tag.Model.Text))
                .ToList();
            ToggleSorting();
            TogglePercentageVisibility();
            TogglePossessionsCountVisibility();
            RecalculatePercentages();
        }

        /// <summary>
        /// Sorting is skipped when SubTags is null or contains a placeholder. With no sort type,
        /// tags are ordered by possession count; Alphabetical orders them by text; any other type
        /// orders them by the Updated value. Each branch assigns a new list, which raises change
        /// notification.
        /// </summary>
        private void Sort(SortDirection sortDirection, TagSortType? sortType)
        {
            if (SubTags == null || SubTags.Any(t => t.IsPlaceholder))
            {
                return;
            }

            if (!sortType.HasValue)
            {
                SubTags = SubTags.OrderTagsBy(p => p.PossessionsCount, sortDirection).ToList();
                return;
            }

            if (sortType == TelvaRia.Core.ViewModels.Tags.CustomerTags.TagSortType.Alphabetical)
            {
                SubTags = SubTags.OrderTagsBy(p => p.Model.Text, sortDirection).ToList();
                return;
            }

            SubTags = SubTags.OrderTagsBy(p => p.Model.Updated, sortDirection).ToList();
        }

        /// <summary>
        /// The busy scope covers the whole load and ends on every exit path. Tags are fetched for
        /// the current user's team, the tree is built only from the filtered tags, and then
        /// percentages, sorting and the text filter are applied.
        /// </summary>
        private async Task LoadTags(ICompositeFilter filter, bool isRefreshed, bool rethrowOnCancel = false)
        {
            try
            {
                using (MakeBusy("Getting tags..."))
                {
                    // Reads CurrentUser without a null check, so a user must be signed in before
                    // tags are loaded.
                    var myTeamId = _authenticationService.CurrentUser.TeamId;
                    IReadOnlyCollection<CustomerTag> allCustomerTags;
                    if (isRefreshed)
                    {
                        allCustomerTags = await _tagsCache.GetLatestCustomerTags(CacheSyncToken, myTeamId);
                    }
                    else
                    {
                        allCustomerTags = await _tagsCache.GetCustomerTags(CacheSyncToken, myTeamId);
                    }

                    AllPossessionEventsIds = allCustomerTags.Select(t => t.PossessionId).Distinct().ToArray();
                    

                    var customerTagTreeFactory = new CustomerTagTreeFactory(
                        GetFilteredCustomerTags(filter, allCustomerTags), this, _visitorFactory, _stateProvider);
                    IReadOnlyCollection<ICustomerTagViewModel> viewModels = customerTagTreeFactory.BuildRootTags();

                    // SubTags and _allTags get separate lists, so later reassignments of SubTags
                    // by sorting or filtering leave the full set untouched.
                    SubTags = viewModels.ToList();
                    _allTags = viewModels.ToList();

                    RecalculatePercentages();
                    ToggleSorting();
                    // Applies the current filter text straight away instead of waiting for the
                    // throttled subscription.
                    FilterTags(FilterText);
                }
            }
            catch (HttpRequestException exception)
            {
                await _messageBoxService.LogErrorAndNotify(exception, "An error occurred. Unable to load tags.");
            }
            catch (TimeoutException exception)
            {
                await _messageBoxService.LogErrorAndNotify(exception, "An error occurred. Unable to load tags. Connection has timed out.");
            }
            catch (OperationCanceledException)
            {
                if (rethrowOnCancel)
                {
                    throw;
                }
            }
        }

        private void ToggleSorting()
        {
            Sort(SortDirection, TagSortType);
        }

        private void RecalculatePercentages()
        {
            RecalculatePercentages(SubTags, TagTypePercentage);
        }

        /// <summary>
        /// Pushes the current flag to every visible tag, and is called again after each rebuild of
        /// SubTags.
        /// </summary>
        private void TogglePossessionsCountVisibility()
        {
            SubTags.DoNow(p => p.SetShowPossessionsCount(ShowPossessionsCount));
        }

        /// <summary>
        /// Same as above for the percentage flag.
        /// </summary>
        private void TogglePercentageVisibility()
        {
            SubTags.DoNow(p => p.SetShowPercentages(ShowPercentages));
        }
    }
}
