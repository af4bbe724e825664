/*
 * Keeps a multi-select SelectionModel and each SeasonViewModel's IsSelected flag in step, in both
 * directions, for the seasons of one PlayerLeague. A change on either side is copied to the other
 * by one of two subscriptions. A shared guard flag stops that copy from echoing back. Every sync
 * ends by raising AreAllSelected so a select-all toggle can follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia.Controls.Selection;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed partial class PlayerLeagueFilterViewModel : ViewModelBase<PlayerLeague>
    {
        #region Fields

        /// <summary>
        /// Set while one side is being copied to the other, so the change handler on the other side
        /// returns at once instead of writing back.
        /// </summary>
        private bool _ignoreNextSelection;

        #endregion

        #region Properties

        public SelectionModel<SeasonViewModel> SelectionModel { get; } = new SelectionModel<SeasonViewModel>();

        public IReadOnlyReactiveList<SeasonViewModel> Seasons { get; }
        public System.Windows.Input.ICommand SelectDeselectAllCommand { get; }

        /// <summary>
        /// False for an empty list, so toggling an empty league goes down the SelectAll branch.
        /// </summary>
        public bool AreAllSelected =>
            !Seasons.IsEmpty
            &&
            Seasons.All(vm => vm.IsSelected);

        /// <summary>
        /// True as soon as the league has at least one season.
        /// </summary>
        public bool IsExpanded => Seasons.Any();

        #endregion

        #region Constructor

        internal PlayerLeagueFilterViewModel(IEnumerable<SeasonViewModel> seasons, PlayerLeague playerLeague)
            :
            base(playerLeague)
        {
            SelectDeselectAllCommand = ReactiveCommand.Create(SelectDeselectAll);
            // ChangeTrackingEnabled is what makes ItemChanged fire for IsSelected changes on the
            // items.
            Seasons = new ReactiveList<SeasonViewModel>(seasons)
                      {
                          ChangeTrackingEnabled = true
                      };

            SelectionModel.SingleSelect = false;
            // The subscriptions exist before the loop, so each initial Select also raises
            // SelectionChanged and refreshes AreAllSelected.
            InitSubscriptionsForSelection();

            for (int i = 0; i < Seasons.Count; i++)
            {
                if (Seasons[i].IsSelected)
                {
                    SelectionModel.Select(i);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Selects every row unless all rows are already selected; in that case it deselects them.
        /// </summary>
        private void SelectDeselectAll()
        {
            if (!AreAllSelected)
            {
                SelectionModel.SelectAll();
            }
            else
            {
                // When all rows are selected, the selected count equals Seasons.Count, so the
                // range starts at index 0 and uses that count.
                SelectionModel.DeselectRange(0, SelectionModel.SelectedItems.Count);
            }
        }

        private void InitSubscriptionsForSelection()
        {
            Observable.FromEventPattern<SelectionModelSelectionChangedEventArgs<SeasonViewModel>>(
                SelectionModel,
                nameof(SelectionModel.SelectionChanged))
                      .Subscribe(OnSelectionModelSelectionChanged)
                      .DisposeWith(this);

            Seasons.ItemChanged
                   .Where(args => args.PropertyName == nameof(SeasonViewModel.IsSelected))
                   .Subscribe(OnIsSelectedChanged)
                   .DisposeWith(this);
        }

        private void OnSelectionModelSelectionChanged(EventPattern<SelectionModelSelectionChangedEventArgs<SeasonViewModel>> eventPattern)
        {
            if (_ignoreNextSelection)
                return;

            // Writing IsSelected raises ItemChanged, and without the guard OnIsSelectedChanged
            // would call Select or Deselect again on this model.
            _ignoreNextSelection = true;

            // Update models selection state
            eventPattern.EventArgs.SelectedItems.Where(i => i is not null).DoNow(i => i.IsSelected = true);
            eventPattern.EventArgs.DeselectedItems.Where(i => i is not null).DoNow(i => i.IsSelected = false);

            _ignoreNextSelection = false;

            this.RaisePropertyChanged(nameof(AreAllSelected));
        }

        private void OnIsSelectedChanged(IReactivePropertyChangedEventArgs<SeasonViewModel> r)
        {
            if (_ignoreNextSelection)
                return;

            // Select and Deselect raise SelectionChanged, which the guard keeps from writing
            // IsSelected back to the season.
            _ignoreNextSelection = true;

            // Update selection model
            if (r.Sender.IsSelected)
                SelectionModel.Select(Seasons.IndexOf(r.Sender));
            else
                SelectionModel.Deselect(Seasons.IndexOf(r.Sender));

            _ignoreNextSelection = false;

            this.RaisePropertyChanged(nameof(AreAllSelected));
        }
        #endregion
    }
}
