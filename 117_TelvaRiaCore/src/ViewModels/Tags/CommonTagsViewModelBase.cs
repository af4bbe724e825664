/*
 * Base class for filter-backed tag views that send the current filter, or its single-facet pieces,
 * to a tag builder through the tags state provider. Whenever the model changes, the add-tags
 * command is rebuilt, so its enabled state follows whether the current model has any facets.
 * Navigating to or from the view toggles IsActive, and Reset delegates to the model.
 */
using LightInject;
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using Pelberia.Common;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Tags;

public abstract class CommonTagsViewModelBase<TFilterModel, TFilterValue> : ViewModelBase<TFilterModel>, ITagsViewModel<TFilterModel> 
    where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
{
    private readonly ITagsStateProvider _tagsStateProvider;
    private readonly IDataFiltersFactory _dataFiltersFactory;
    private bool _isActive;
    private bool _isEnabled;

    /// <summary>
    /// This overload leaves the filters factory null; AddTags uses the factory only when
    /// AddTagsSeparately is true, so subclasses using it must keep that false.
    /// </summary>
    public CommonTagsViewModelBase(ITagsStateProvider tagsStateProvider, TagViewType viewType)
        : this(tagsStateProvider, viewType, null)
    { }

    public CommonTagsViewModelBase(
        ITagsStateProvider tagsStateProvider,
        TagViewType viewType,
        IDataFiltersFactory dataFiltersFactory)
    {
        _tagsStateProvider = tagsStateProvider;
        _dataFiltersFactory = dataFiltersFactory;

        ViewType = viewType;
        IsEnabled = true;
    }

    [Inject]
    public IMessageBoxService MessageBoxService { get; set; }

    public TagViewType ViewType { get; }

    public ReactiveCommand<Unit> AddTagsCommand { get; private set; }

    public bool IsActive
    {
        get => _isActive;
        protected set => this.RaiseAndSetIfChanged(ref _isActive, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    protected virtual bool AddTagsSeparately => false;

    public virtual Task OnNavigatedTo()
    {
        IsActive = true;
        return Task.CompletedTask;
    }

    public virtual void OnNavigatedFrom()
    {
        IsActive = false;
    }

    public virtual void Reset()
    {
        Model.Reset();
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // Disposes the command bound to the previous model before building one for the new model.
        AddTagsCommand?.Dispose();
        AddTagsCommand = ReactiveCommandFactory.Create(CreateCanAddTagsObservable(), AddTags);
    }

    protected virtual bool CanLoadData()
    {
        // Data may be loaded only while the model has no facets at all.
        return !Model.AllFacets.Any();
    }

    protected virtual void AddTags()
    {
        // By default the whole filter goes out as one tag; when AddTagsSeparately is true, the
        // factory splits the model into single-facet filters, which are sent together in one
        // multi-tag message.
        if (!AddTagsSeparately)
        {
            var filtersClone = Model.CloneFilter();
            _tagsStateProvider.AddTagsToBuilder.Send(filtersClone);
        }
        else
        {
            var filterModels = _dataFiltersFactory
                .BreakDownIntoSingleFacetFilters<TFilterModel, TFilterValue>(Model)
                .Cast<IDataFilter>()
                .ToList();

            var args = new AddMultipleTagsArgs(filterModels);
            _tagsStateProvider.AddMultipleTagsToBuilder.Send(args);
        }
    }

    private IObservable<bool> CreateCanAddTagsObservable()
    {
        // Emits whenever the model's AllFacets.IsEmpty changes; the command is enabled only while
        // it is false.
        var isEmptyObservable = Model
            .WhenAnyValue(filter => filter.AllFacets.IsEmpty);

        return isEmptyObservable.Select(isEmpty => !isEmpty);
    }
}
