using Pelberia.Common.ViewModels;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using Serilog;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;
using LightInject;

namespace TelvaRia.Core.ViewModels.Filters;

public abstract partial class CommonFilterViewModelBase<TFilterModel> : RoutableViewModelBase<TFilterModel>, IFilterViewModel<TFilterModel> where TFilterModel : IDataFilter
{
    [Inject] public IMessageBoxService MessageBoxService { get; set; }

    private readonly IFiltersRoutingStateProvider _filtersRoutingStateProvider;
    private bool _isAvailable;
    private bool _isEnabled;
    private bool _isActive;

    public CommonFilterViewModelBase(IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedGenericFilterStateProvider appliedFilterStateProvider, IDataFiltersFactory dataFiltersFactory)
    {
        _filtersRoutingStateProvider = filtersRoutingStateProvider;
        StateProvider = appliedFilterStateProvider;

        // ApplyFilterCommand and CancelFilterCommand should be defined in the constructor rather than in the constructor parameters
        // because they are making use of their own method, and the method may end up referencing the command before it is defined
        ApplyFilterCommand = ReactiveCommandFactory.Create(
            CreateCanApplyFilterObservable(),
            ApplyFilter);
        CancelFilterCommand = ReactiveCommandFactory.Create(CancelFilter);
        ResetFilterCommand = ReactiveCommandFactory.Create(ResetFilter);

        IsEnabled = true;
        IsAvailable = true;

        // We can't inject the Model because the DI would try to create the Model and it's not possible without a communication channel
        Model = dataFiltersFactory.GetDataFilter<TFilterModel>();

        // Show or hide the filter based on availability
        Model
            .WhenAnyValue(f => f.IsAvailable)
            .Subscribe(_ =>
            {
                // The getter combines the model's flag, so a model change must re-raise this
                // property even though _isAvailable did not change.
                this.RaisePropertyChanged(nameof(IsAvailable));
            })
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.IsEnabled)
            .Subscribe(_ =>
            {
                // The tooltip text depends on IsEnabled, so it has to be re-raised whenever that
                // flag changes.
                this.RaisePropertyChanged(nameof(TooltipMessage));
            })
            .DisposeWith(this);
    }

    public ReactiveCommand<Unit> ApplyFilterCommand { get; }
    public ReactiveCommand<Unit> CancelFilterCommand { get; }

    public ReactiveCommand<Unit> ResetFilterCommand { get; }

    public string Name => Model.Name;

    public virtual void OnInitialized()
    {
    }

    public virtual Task OnNavigatedTo(ICompositeFilter compositeFilter)
    {
        // Marks the filter as shown at least once; derived classes may use this to defer work
        // until the panel is opened.
        IsActive = true;

        return Task.CompletedTask;
    }

    public virtual async Task LoadFilterSelection(DataFiltersSelectionState filtersState)
    {
        // Reset runs before loading so values missing from the saved state fall back to defaults
        // instead of keeping the previous selection.
        ResetFilter();
        await LoadSelection(filtersState);
        // Raised after the awaited load so the summary reflects the restored selection, including
        // any that derived classes load asynchronously.
        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    protected virtual Task LoadSelection(DataFiltersSelectionState filtersState)
    {
        Model.Load(filtersState);

        return Task.CompletedTask;
    }

    public abstract void SaveFilterSelection(DataFiltersSelectionState filtersState, ICompositeFilter compositeFilter);

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // Refresh the ShortSummary string whenever the Model changes
        Model
            .ObservableForProperty(model => model.ShortSummary)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(ShortSummary));
            })
            .DisposeWithModel(this);
    }

    public virtual bool IncludeInList => true;
    public virtual string ShortSummary => Model.ShortSummary;

    protected IAppliedGenericFilterStateProvider StateProvider { get; }

    /// <summary>
    ///  Allows to hide the filter in a child class for special cases
    ///  e.g. coaches could could select players while players should not see this filter
    /// </summary>
    protected virtual bool IsInUsersScope => true;

    protected bool IsActive
    {
        get => _isActive;
        private set => this.RaiseAndSetIfChanged(ref _isActive, value);
    }

    public bool IsAvailable
    {
        // Visible only when all three agree: the local flag, the model's own availability and the
        // user's scope. Raising IsAvailable on model changes keeps bindings current, since the
        // getter reads the model.
        get => _isAvailable && Model.IsAvailable && IsInUsersScope;
        set => this.RaiseAndSetIfChanged(ref _isAvailable, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public virtual string TooltipMessage => !IsEnabled ? $"The \"{Model.Name}\" filter is not available" : null;

    protected virtual bool CanLoadData()
    {
        // Data is loaded only while the model has no facets, so facets that already exist are
        // never fetched again.
        return !Model.AllFacets.Any();
    }

    protected void HideFilter()
    {
        // Sending null clears the current filter route, which closes this filter's panel.
        _filtersRoutingStateProvider.CurrentFilter.Send(null);
    }

    private IObservable<bool> CreateCanApplyFilterObservable()
    {
        // Apply is allowed only when the selection is both valid and different from what is
        // applied; an unchanged valid selection keeps the command disabled.
        return this.WhenAnyValue(vm => vm.Model.IsValid, vm => vm.Model.IsChanged,
            (isValid, isChanged) => isValid && isChanged);
    }
}
