/*
 * Container tag view model that owns every play type tag view model from the factory and keeps one
 * of them current. Changing CurrentMainPlayType first calls OnNavigatedFrom on each active child,
 * then OnNavigatedTo on the new current one. Its placeholder Model loads no data, and it has no
 * facets service.
 */
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.PlayTypes;
using Pelberia;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Tags.PlayTypes
{
    public class PlayTypesSelectionTagViewModel : TagsViewModelBase<PlayTypesPlaceholderFilter, object>
    {
        private ITagsViewModel<IDataFilter> _currentMainPlayType;

        public PlayTypesSelectionTagViewModel(IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider, IPlayTypesTagsViewModelFactory tagsViewModelFactory)
            : base(tagsStateProvider, null, TagViewType.PlayType)
        {
            Model = dataFiltersFactory.GetDataFilter<PlayTypesPlaceholderFilter>();
            AllMainPlayTypes = tagsViewModelFactory.GetPlayTypeTagViewModels().ToList();

            // Each child is disposed together with this view model.
            AllMainPlayTypes.DoNow(vm => { vm.DisposeWith(this); });
            // Subscribed before the first assignment below. ObservableForProperty skips the
            // current value, so that assignment is what navigates to the initial child.
            this.ObservableForProperty(vm => vm.CurrentMainPlayType)
                .SafeSubscribe(_ => { OnCurrentViewChanged(); })
                .DisposeWith(this);

            // First throws when the factory returns no view models.
            CurrentMainPlayType = AllMainPlayTypes.First();
        }

        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> AllMainPlayTypes { get; }

        public ITagsViewModel<IDataFilter> CurrentMainPlayType
        {
            get => _currentMainPlayType;
            set => this.RaiseAndSetIfChanged(ref _currentMainPlayType, value);
        }

        /// <summary>
        /// Data loading belongs to the child play type views, so this container never loads its
        /// own.
        /// </summary>
        protected override bool CanLoadData() => false;

        private void OnCurrentViewChanged()
        {
            // Leaving runs before entering, so a new current child that was already active is left
            // and then entered again.
            HandleNavigateFrom();
            CurrentMainPlayType?.OnNavigatedTo();
        }

        private void HandleNavigateFrom()
        {
            AllMainPlayTypes.Where(vm => vm.IsActive)
                .DoNow(tagsViewModel => { tagsViewModel.OnNavigatedFrom(); });
        }
    }
}
