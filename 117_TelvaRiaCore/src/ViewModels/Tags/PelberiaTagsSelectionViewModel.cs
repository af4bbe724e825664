/*
 * Keeps the tag view models made by the factory and tracks which tag view is current. Setting
 * CurrentViewType tells every active tag it is being left, then calls OnNavigatedTo on the tag
 * whose ViewType matches. Going back resets all tags and selects the first one. The
 * CurrentViewType subscription is made before the start-up assignment, so that assignment can
 * already navigate.
 */
using Pelberia;
using ReactiveUI;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Extensions;
using Pelberia.Common;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Core.ViewModels.Tags;

public class PelberiaTagsSelectionViewModel : ViewModelBase
{
    private TagViewType _currentViewType;

    public PelberiaTagsSelectionViewModel(IAppNavigationStateProvider navigationStateProvider, IFilteringItemsFactory factory)
    {
        AllTags = factory.CreateTagViewModels().ToList();
        Helpers.DoNow(AllTags, tag => tag.DisposeWith(this));

        this.ObservableForProperty(vm => vm.CurrentViewType)
            .SafeSubscribe(_ => OnCurrentViewChanged()).DisposeWith(this);

        // Only going back while this view model lives resets the tags: a replayed latest one
        // would, after the start below, move the tab to the first tag enabled or not.
        navigationStateProvider.GoBack
            .AsObservable(this, false)
            .SafeSubscribe(_ => OnGoBack()).DisposeWith(this);

        // Starts on the first enabled tag, or on the default view type when no tag is enabled. The
        // setter only notifies on a change, so if this value equals the default, no OnNavigatedTo
        // runs here.
        CurrentViewType = (TagViewType)(AllTags.FirstOrDefault(tag => tag.IsEnabled)?.ViewType ?? default(TagViewType));
    }

    public IList<ITagsViewModel<IDataFilter>> AllTags { get; }

    public TagViewType CurrentViewType
    {
        get => _currentViewType;
        set => this.RaiseAndSetIfChanged(ref _currentViewType, value);
    }

    private void OnCurrentViewChanged()
    {
        HandleNavigateFrom();

        AllTags.FirstOrDefault(vm => vm.ViewType == CurrentViewType)?.OnNavigatedTo();
    }

    private void OnGoBack()
    {
        foreach (var tagViewModel in AllTags)
        {
            tagViewModel.Reset();
        }

        CurrentViewType = AllTags.First().ViewType;
    }

    private void HandleNavigateFrom()
    {
        foreach (var activeVm in AllTags.Where(vm => vm.IsActive))
        {
            activeVm.OnNavigatedFrom();
        }
    }
}
