/*
 * Full-screen view model for building and editing tag queries. It composes an expression builder
 * and two tag selection panels from a factory, restores the group view type from user settings and
 * writes it back on change. Navigation picks Add or Edit mode from whether a tag state is present
 * and pushes that context into the children; leaving the query builder cancels customer tag
 * loading.
 */
using Pelberia.Common.ViewModels;
using ReactiveUI;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid.Tags;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class TagQueryBuilderViewModel : RoutableViewModelBase, IFullScreenRoutableViewModel
{
    private readonly IUserSettings _userSettings;
    private ViewMode _viewMode;
    private TagGroupViewType _currentViewType;

    public TagQueryBuilderViewModel(ITagsViewModelFactory viewModelFactory,
        IAppNavigationStateProvider navigationStateProvider, IUserSettings userSettings)
    {
        _userSettings = userSettings;

        ExpressionBuilder = viewModelFactory.GetExpressionBuilderViewModel();
        CustomerTagsSelection = viewModelFactory.GetCustomerTagsSelectionViewModel(GetType());
        SynergyTagsSelection = viewModelFactory.GetPelberiaTagsSelectionViewModel();

        // The subscription is disposed together with this view model, so the cancel callback stops
        // firing once this view model is disposed.
        navigationStateProvider.LeaveQueryBuilder.Listen(this, () =>
        {
            CustomerTagsSelection.CancelLoadTags();
        }).DisposeWith(this);

        CurrentViewType = _userSettings.TagGroupViewType;
    }

    public ExpressionBuilderViewModel ExpressionBuilder { get; }
    public ICustomerTagsSelectionViewModel CustomerTagsSelection { get; }
    public PelberiaTagsSelectionViewModel SynergyTagsSelection { get; }

    public TagGroupViewType CurrentViewType
    {
        get => _currentViewType;
        set
        {
            this.RaiseAndSetIfChanged(ref _currentViewType, value);
            // Settings are written on every assignment, including the constructor's initial one
            // and repeats of the same value.
            _userSettings.TagGroupViewType = value;
        }
    }

    public ViewMode ViewMode
    {
        get => _viewMode;
        private set => this.RaiseAndSetIfChanged(ref _viewMode, value);
    }

    public async Task OnNavigatedTo(TagContextPayload tagContextPayload)
    {
        var tagState = tagContextPayload.TagState;
        // A null tag state means a new tag: Add mode, and the expression builder receives a null
        // tag.
        var mode = tagState == null ? ViewMode.Add : ViewMode.Edit;
        ViewMode = mode;

        ExpressionBuilder.SetContext(tagState?.Tag, mode);
        
        await CustomerTagsSelection.OnNavigatedTo(tagContextPayload.Filter, mode,false);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The child view models belong to this one and are disposed with it, after the base.
        ExpressionBuilder?.Dispose();
        SynergyTagsSelection?.Dispose();
        CustomerTagsSelection?.Dispose();
    }
}
