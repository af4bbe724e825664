/*
 * Hosts a set of defense half-court tag groups and switches among them. The groups come from the
 * factory and are tied to this view model's lifetime. Setting CurrentGroup sends OnNavigatedFrom
 * to every active group, then OnNavigatedTo to the new one.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt
{
    public class DefenseHalfCourtSelectionTagViewModel : TagsViewModelBase<DefenseHalfCourtPlaceholderFilter, object>
    {
        private ITagsViewModel<IDataFilter> _currentGroup;

        public DefenseHalfCourtSelectionTagViewModel(
            IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider,
            IDefenseHalfCourtTagsViewModelFactory tagsViewModelFactory) : 
            base(tagsStateProvider, null, TagViewType.DefenseHalfCourt)
        {
            // Placeholder filter model for this container; the real filters live in the groups.
            Model = dataFiltersFactory.GetDataFilter<DefenseHalfCourtPlaceholderFilter>();
            AllGroups = tagsViewModelFactory.GetTagViewModels().ToList();
            AllGroups.DoNow(vm=>vm.DisposeWith(this));
            // The subscription is made before CurrentGroup is first set, so that first assignment
            // already runs OnCurrentViewChanged and activates the first group.
            this.ObservableForProperty(vm => vm.CurrentGroup)
                .SafeSubscribe(_ => OnCurrentViewChanged())
                .DisposeWith(this);
            // First() throws if the factory returned no groups.
            CurrentGroup = AllGroups.First();
        }
        
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> AllGroups { get; }

        public ITagsViewModel<IDataFilter> CurrentGroup
        {
            get => _currentGroup;
            set => this.RaiseAndSetIfChanged(ref _currentGroup, value);
        }

        /// <summary>
        /// Always false, so this view model never loads data itself.
        /// </summary>
        protected override bool CanLoadData() => false;

        private void OnCurrentViewChanged()
        {
            // Navigation away runs before navigation to the new group. If that group is already
            // active, it is navigated from and then to again.
            HandleNavigateFrom();
            CurrentGroup?.OnNavigatedTo();
        }

        private void HandleNavigateFrom()
        {
            AllGroups.Where(vm => vm.IsActive).DoNow(tagsViewModel => tagsViewModel.OnNavigatedFrom());
        }
    }
}
