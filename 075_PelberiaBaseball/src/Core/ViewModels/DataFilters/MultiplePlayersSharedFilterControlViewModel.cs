/*
 * A view model that keeps a flat list of player rows, each followed by its season rows, in step
 * with an Avalonia SelectionModel, and filters that list by search text and sorts it by player or
 * team name. Initialize must run first: it builds the filtered PlayerSeasons list, wires the
 * subscriptions and does a first sort, and InitPlayerSeasonViewModels then fills the rows.
 * Selection flows both ways: SelectionModel changes set IsSelected on rows, and IsSelected changes
 * made elsewhere are pushed back into SelectionModel. The shared _ignoreNextSelection flag stops
 * each direction from re-triggering the other, and each sort's column and orders are sent to the
 * state provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Avalonia.Controls.Selection;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters.Players;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public partial class MultiplePlayersSharedFilterControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Change tracking makes ItemChanged fire when a row property changes; every IsSelected
        /// subscription below depends on it.
        /// </summary>
        private readonly ReactiveList<PlayerSeasonLineViewModelBase> _allPlayerSeasons = new ReactiveList<PlayerSeasonLineViewModelBase>()
        {
            ChangeTrackingEnabled = true
        };
        /// <summary>
        /// Reentrancy guard shared by all selection handlers; set while this code itself changes
        /// selection so the resulting events are ignored.
        /// </summary>
        private bool _ignoreNextSelection;
        /// <summary>
        /// Assigned in Initialize and used by SortMultiplePlayers to publish the chosen ordering.
        /// </summary>
        private IMultiEntityStateProvider _multiGameStateProvider;

        public ICommand ApplyCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Changes how range selections treat a player row and its own season rows;
        /// InitPlayerSeasonViewModels resets it to false.
        /// </summary>
        public bool ShiftPressed { get; set; }

        [Reactive]
        public partial string SearchText { get; set; }

        [Reactive]
        public partial string SelectedDescription { get; set; }

        [Reactive]
        public partial PlayerFilterType PlayerType { get; set; }

        [Reactive]
        public partial SortOrder SortOrderByPlayerName { get; set; }

        [Reactive]
        public partial SortOrder SortOrderByTeamName { get; set; }

        public ReactiveCommand<Unit, Unit> SelectDeselectAllCommand { get; private set; }
        public ReactiveCommand<Unit> SortMultiplePlayersCommand { get; private set; }
        public SelectionModel<PlayerSeasonLineViewModelBase> SelectionModel { get; } = new SelectionModel<PlayerSeasonLineViewModelBase>();
        /// <summary>
        /// Covers every row, including ones hidden by the filter; on an empty list All returns
        /// true.
        /// </summary>
        public bool AreAllSelected => _allPlayerSeasons?.All(f => f.IsSelected) ?? false;
        /// <summary>
        /// Null until Initialize builds it as the filtered view of _allPlayerSeasons.
        /// </summary>
        public IReactiveDerivedList<PlayerSeasonLineViewModelBase> PlayerSeasons { get; private set; }
        internal ReactiveList<PlayerSeasonLineViewModelBase> AllPlayerSeasons => _allPlayerSeasons;

        public MultiplePlayersSharedFilterControlViewModel()
        {
        }

        public void Initialize(IMultiEntityStateProvider multiGameStateProvider,
                               ICommand applyCommand, ICommand cancelCommand)
        {
            ApplyCommand = applyCommand;
            CancelCommand = cancelCommand;
            _multiGameStateProvider = multiGameStateProvider ?? throw new ArgumentNullException(nameof(multiGameStateProvider));
            SelectDeselectAllCommand = ReactiveCommand.Create(SelectDeselectAll);

            // Rows pass only if they match the search text and are visible; the filter is re-run
            // by Reset, not automatically when SearchText changes.
            PlayerSeasons = _allPlayerSeasons.CreateDerivedCollection(ps => ps, ps => WhereSearch(ps) && ps.IsVisible);

            // When a row that is already selected enters the filtered list, for example when a
            // search is cleared, it is selected in SelectionModel at its new index; the flag keeps
            // OnSelectionModelSelectionChanged from treating this as a user click.
            PlayerSeasons.ItemsAdded.Subscribe(i => 
            {
                if (!i.IsSelected || _ignoreNextSelection)
                {
                    return;
                }

                _ignoreNextSelection = true;
                SelectionModel.Select(PlayerSeasons.IndexOf(i));
                _ignoreNextSelection = false;
            }).DisposeWith(this);

            // The selected count text is refreshed on every IsSelected change and on every reset
            // of the full list.
            _allPlayerSeasons.ItemChanged.Where(o => o.PropertyName == nameof(PlayerSeasonLineViewModelBase.IsSelected)).Select(_ => Unit.Default)
                                         .Merge(_allPlayerSeasons.ShouldReset)
                                         .Subscribe(_ => {
                                             UpdateSelectedProperties();
                                         })
                                         .DisposeWith(this);

            SortMultiplePlayersCommand = ReactiveCommandFactory.Create<MultiplePlayersColumns>(param => 
            {
                SortMultiplePlayers(param, true);
            });

            // Search changes go through ThrottleOnUISmall before the filtered list is rebuilt.
            this.WhenAnyValue(v => v.SearchText).ThrottleOnUISmall().Subscribe(_ => 
            {
                PlayerSeasons.Reset();    
            }).DisposeWith(this);

            // First sort does not invert, so the player name order stays as stored, or becomes
            // Ascending if it was None.
            SortMultiplePlayers(MultiplePlayersColumns.PlayerName, false);
            // Allows several rows to be selected at once.
            SelectionModel.SingleSelect = false;
            InitSubscriptionsForSelection();
        }

        public void ClearAllPlayerSeasons()
        {
            _allPlayerSeasons.Clear();
        }

        /// <summary>
        /// Rebuilds all rows from groups keyed by player; the flag is held during the fill so the
        /// ItemsAdded handler does not select rows one at a time.
        /// </summary>
        public void InitPlayerSeasonViewModels(IEnumerable<IGrouping<EntityId, ISelectableModel<PlayerSeasonId>>> playersWithSeasons)
        {
            ShiftPressed = false;
            _ignoreNextSelection = true;
            _allPlayerSeasons.Clear();

            foreach (var grouping in playersWithSeasons)
            {
                // Player data comes from the group's first entry, so each group must be non-empty
                // or First throws.
                var playerData = grouping.First().Model;
                var seasons = grouping.Select(f => new SeasonLineViewModel(f, playerData.Player, playerData.Name, f.Model.SeasonName, f.Model.TeamName)).ToArray();
                var player = new PlayerSeasonLineViewModel(playerData.Player, seasons, playerData.Name, playerData.TeamName);

                _allPlayerSeasons.Add(player);
                _allPlayerSeasons.AddRange(seasons);

                // A player with only some seasons selected is expanded so the partial selection is
                // visible; none or all selected leaves it as it is.
                if (seasons.Any(vm => vm.IsSelected))
                {
                    if (!seasons.All(vm => vm.IsSelected))
                    {
                        player.IsExpanded = true;
                    }
                }
            }

            _ignoreNextSelection = false;

            // Each sort sets the other order to None, so after Initialize at most one of these two
            // re-sorts runs, and neither inverts the current direction.
            if (SortOrderByPlayerName != SortOrder.None)
            {
                SortMultiplePlayers(MultiplePlayersColumns.PlayerName, false);
            }

            if (SortOrderByTeamName != SortOrder.None)
            {
                SortMultiplePlayers(MultiplePlayersColumns.TeamName, false);
            }

            this.RaisePropertyChanged(nameof(AreAllSelected));
            // Clears any search left over from the previous set of rows.
            SearchText = "";
        }

        /// <summary>
        /// Emits only after a row property changes, never on subscribe, so the first value arrives
        /// with the first change.
        /// </summary>
        public IObservable<bool> CreateCanApplyFilterObservable()
        {
            return _allPlayerSeasons.ItemChanged.Select(s => _allPlayerSeasons.Any(a => a.IsSelected));
        }

        /// <summary>
        /// The search argument must already be lower case; a null value becomes an empty string,
        /// which only an empty search would match, and WhereSearch returns before that case.
        /// </summary>
        private static bool ContainsSafe(string value, string search)
        {
            return (value?.ToLower() ?? "").Contains(search);
        }

        /// <summary>
        /// Only player rows in the filtered list decide the toggle; when all are selected the
        /// SelectionModel is cleared and player rows in the whole list are deselected, otherwise
        /// SelectAll lets OnSelectionModelSelectionChanged set IsSelected.
        /// </summary>
        private void SelectDeselectAll()
        {
            if (PlayerSeasons.OfType<PlayerSeasonLineViewModel>().All(vm => vm.IsSelected))
            {
                SelectionModel.DeselectRange(0, SelectionModel.Count);
                DeselectAllPlayerSeasons();
            }
            else
            {
                SelectionModel.SelectAll();
            }

            this.RaisePropertyChanged(nameof(AreAllSelected));
        }

        /// <summary>
        /// Targets only PlayerSeasonLineViewModel rows, across the whole list rather than just the
        /// filtered view.
        /// </summary>
        private void DeselectAllPlayerSeasons()
        {
            _allPlayerSeasons.OfType<PlayerSeasonLineViewModel>()
                             .Where(ps => ps.IsSelected)
                             .DoNow(playerSeason => 
                             {
                                 playerSeason.IsSelected = false;
                             });
        }

        private void InitSubscriptionsForSelection()
        {
            // The events are hooked by name, so a renamed SelectionModel event would only fail at
            // run time.
            Observable.FromEventPattern<SelectionModelSelectionChangedEventArgs<PlayerSeasonLineViewModelBase>>(SelectionModel, "SelectionChanged")
                      .Subscribe(OnSelectionModelSelectionChanged)
                      .DisposeWith(this);

            Observable.FromEventPattern(SelectionModel, "SourceReset")
                      .Subscribe(OnSelectionModelSourceReset)
                      .DisposeWith(this);

            _allPlayerSeasons.ItemChanged.Where(args => args.PropertyName == nameof(PlayerSeasonLineViewModelBase.IsSelected)).Subscribe(OnIsSelectedChanged)
                             .DisposeWith(this);
        }

        /// <summary>
        /// Translates a SelectionModel change into IsSelected values: deselections are applied
        /// first, then selections, then Shift fixes for collapsed players, and finally
        /// SelectionModel is re-synchronised with the rows.
        /// </summary>
        private void OnSelectionModelSelectionChanged(EventPattern<SelectionModelSelectionChangedEventArgs<PlayerSeasonLineViewModelBase>> eventPattern)
        {
            if (_ignoreNextSelection)
            {
                return;
            }

            _ignoreNextSelection = true;
            var (_, args) = eventPattern;
            var selected = args.SelectedItems.Where(i =>
            {
                if (i is null)
                {
                    return false;
                }

                // During a Shift range, a player row is dropped when the same range also holds one
                // of its seasons, so extending a range into a player's seasons does not select the
                // whole player.
                if (ShiftPressed)
                {
                    if (i is PlayerSeasonLineViewModel player && args.SelectedItems.Any(season => player.IsParentOf(season)))
                    {
                        return false;
                    }   
                }

                return true;
            }).ToList();
            
            
            // Hidden rows are left untouched; seasons and players each get their own rule, and any
            // other row type is never deselected here.
            args.DeselectedItems.Where(deselectedItem =>
            {
                if (deselectedItem is null || !deselectedItem.IsVisible)
                {
                    return false;
                }

                return deselectedItem switch
                {
                    SeasonLineViewModel vm => ShouldDeselectSeason(vm),
                    PlayerSeasonLineViewModel playerViewModel => ShouldDeselectPlayer(selected, playerViewModel),
                    _ => false
                };
            }).ToList().DoNow(i => i.IsSelected = false);

            selected.DoNow(i => i.IsSelected = true);

            // With Shift, a selected collapsed player whose seasons are not all selected gets all
            // its seasons selected, since those rows cannot be picked individually while
            // collapsed.
            if (ShiftPressed)
            {
                PlayerSeasons.OfType<PlayerSeasonLineViewModel>()
                             .Where(p => p.IsSelected && !p.IsExpanded && p.GetSeasons().Any(s => !s.IsSelected)).DoNow(p =>
                             {
                                 p.SetSelectSeasons(true);
                             });
            }

            // Rule-based deselection can leave IsSelected differing from SelectionModel, so the
            // two are reconciled afterwards.
            ScheduleItemSelectionSynchronisation();

            _ignoreNextSelection = false;
            this.RaisePropertyChanged(nameof(AreAllSelected));
        }

        /// <summary>
        /// Returns false only with Shift held and a selected player that is this season's parent;
        /// then the season is kept when the range runs backwards from its parent as anchor, or when
        /// that player is the only selected item.
        /// </summary>
        private bool ShouldDeselectSeason(SeasonLineViewModel seasonLineViewModel)
        {
            if (ShiftPressed && SelectionModel.SelectedItems.OfType<PlayerSeasonLineViewModel>().Any(i => i.IsParentOf(seasonLineViewModel)))
            {
                // don't deselect if we're selecting backwards to the parent of the one clicked on
                if (SelectionModel.SelectedIndex < SelectionModel.AnchorIndex)
                {
                    if (PlayerSeasons[SelectionModel.AnchorIndex] is PlayerSeasonLineViewModel vm)
                    {
                        if (vm.IsParentOf(seasonLineViewModel))
                        {
                            return false;
                        }
                    }
                }
                
                if (SelectionModel.SelectedItems.Count == 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A player stays selected when one of its seasons is among the newly selected rows;
        /// otherwise it is deselected, except with Shift when the current SelectedItem is one of
        /// its own seasons.
        /// </summary>
        private bool ShouldDeselectPlayer(List<PlayerSeasonLineViewModelBase> selected, PlayerSeasonLineViewModel playerViewModel)
        {
            if (selected.Count == 0 || selected.All(selectedItem => !playerViewModel.IsParentOf(selectedItem)))
            {
                return SelectionModel.SelectedItem is not SeasonLineViewModel || !ShiftPressed || !playerViewModel.IsParentOf(SelectionModel.SelectedItem);
            }

            return false;
        }

        /// <summary>
        /// Queued on the UI dispatcher rather than run inline, so it acts on the state left after
        /// the current handler finishes.
        /// </summary>
        private void ScheduleItemSelectionSynchronisation()
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                var anchorIndex = SelectionModel.AnchorIndex;
                // Except of Except gives the rows present in SelectedItems; those with IsSelected
                // false are removed from SelectionModel, e.g. rows A and B in SelectionModel with
                // only A selected leaves just B to deselect.
                PlayerSeasons
                    .Where(ps => !ps.IsSelected)
                    .Except(PlayerSeasons
                        .Except(SelectionModel.SelectedItems)).DoNow(i => { SelectionModel.Deselect(PlayerSeasons.IndexOf(i)); });
                PlayerSeasons.Where(ps => ps.IsSelected).Except(SelectionModel.SelectedItems).DoNow(i => { SelectionModel.Select(PlayerSeasons.IndexOf(i)); });
                // Select and Deselect move the anchor, so it is restored to keep later Shift
                // ranges starting from the same row.
                SelectionModel.AnchorIndex = anchorIndex;
            });
        }

        /// <summary>
        /// After the filtered list is reset, SelectionModel is rebuilt from IsSelected in one
        /// batched update; it is skipped while this code is already changing selection.
        /// </summary>
        private void OnSelectionModelSourceReset(EventPattern<object> _)
        {
            if (_ignoreNextSelection)
            {
                return;
            }

            _ignoreNextSelection = true;
            SelectionModel.Clear();
            using (var update = SelectionModel.BatchUpdate())
            {
                for (int i = PlayerSeasons.Count - 1; i >= 0; --i)
                {
                    if (PlayerSeasons[i].IsSelected)
                    {
                        SelectionModel.Select(i);
                    }
                }
            }

            _ignoreNextSelection = false;
        }

        /// <summary>
        /// Pushes an IsSelected change made outside SelectionModel into it; hidden rows are skipped
        /// because they are never in the filtered list.
        /// </summary>
        private void OnIsSelectedChanged(IReactivePropertyChangedEventArgs<PlayerSeasonLineViewModelBase> r)
        {
            if (_ignoreNextSelection || !r.Sender.IsVisible)
            {
                return;
            }

            _ignoreNextSelection = true;

            if (r.Sender.IsSelected)
            {
                SelectionModel.Select(PlayerSeasons.IndexOf(r.Sender));
            }
            else
            {
                SelectionModel.Deselect(PlayerSeasons.IndexOf(r.Sender));
            }

            _ignoreNextSelection = false;
            this.RaisePropertyChanged(nameof(AreAllSelected));
        }

        /// <summary>
        /// A case-insensitive substring match on player name or team, e.g. "smi" matches a player
        /// named "Smith"; an empty search lets every row through.
        /// </summary>
        private bool WhereSearch(PlayerSeasonLineViewModelBase vm)
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            var search = SearchText.ToLower();
            return ContainsSafe(vm.PlayerName, search) || ContainsSafe(vm.Team, search);
        }

        /// <summary>
        /// shouldInvertSort flips the stored direction for the chosen column; with false the stored
        /// order is kept, or Ascending if it was None, and the other column's order is always reset
        /// to None.
        /// </summary>
        private void SortMultiplePlayers(MultiplePlayersColumns column, bool shouldInvertSort = true)
        {
            IEnumerable<IGrouping<Tuple<EntityId, string>, PlayerSeasonLineViewModelBase>> groupedList = null;
            var lstMultiPlayers = _allPlayerSeasons.ToList();

            if (column == MultiplePlayersColumns.PlayerName)
            {
                if (SortOrderByPlayerName == SortOrder.None)
                {
                    SortOrderByPlayerName = SortOrder.Ascending;
                }
                
                SortOrderByTeamName = SortOrder.None;

                if (shouldInvertSort)
                {
                    SortOrderByPlayerName = SortOrderByPlayerName.Invert();
                }

                // Ordering by !IsPlayer puts player rows (false) before season rows (true), so
                // grouping meets each player row before its seasons.
                var orderedMultiPlayers = SortOrderByPlayerName == SortOrder.Ascending ? lstMultiPlayers.OrderBy(o => !o.IsPlayer)
                                                                                                        .ThenBy(v => v.PlayerName) : 
                                                                                          lstMultiPlayers.OrderBy(o => !o.IsPlayer)
                                                                                                        .ThenByDescending(v => v.PlayerName);
                

                // group after sorting to allow sub season lines to sort as well
                groupedList = orderedMultiPlayers.GroupBy(gb => Tuple.Create(gb.PlayerId, gb.PlayerName));
            }

            if (column == MultiplePlayersColumns.TeamName)
            {
                if (SortOrderByTeamName == SortOrder.None)
                {
                    SortOrderByTeamName = SortOrder.Ascending;
                }

                SortOrderByPlayerName = SortOrder.None;
                
                if (shouldInvertSort)
                {
                    SortOrderByTeamName = SortOrderByTeamName.Invert();
                }

                var orderedMultiPlayers = SortOrderByTeamName == SortOrder.Ascending ? lstMultiPlayers.OrderBy(o => !o.IsPlayer)
                                                                                                    .ThenBy(o => o.Team) :
                                                                                       lstMultiPlayers.OrderBy(o => !o.IsPlayer)
                                                                                                    .ThenByDescending(o => o.Team);
                

                // group after sorting to allow sub season lines to sort as well
                groupedList = orderedMultiPlayers.GroupBy(gb => Tuple.Create(gb.PlayerId, gb.PlayerName));
            }

            // The anchor row is remembered as an object, because rebuilding the list changes its
            // index.
            _ignoreNextSelection = true;

            PlayerSeasonLineViewModelBase selectedItem = null;

            if (PlayerSeasons.Any() && SelectionModel.AnchorIndex >= 0)
            {
                selectedItem = PlayerSeasons[SelectionModel.AnchorIndex];
            }

            // groupedList stays null for any other column, and an empty result leaves the rows as
            // they were.
            if (groupedList != null && groupedList.Any())
            {
                _allPlayerSeasons.Clear();
                _allPlayerSeasons.AddRange(groupedList.SelectMany(sm => sm));
            }

            // The filtered view is rebuilt from the new order before selection is restored into
            // it.
            PlayerSeasons.Reset();

            using (var update = SelectionModel.BatchUpdate())
            {
                for (int i = PlayerSeasons.Count - 1; i >= 0; --i)
                {
                    if (PlayerSeasons[i].IsSelected)
                    {
                        SelectionModel.Select(i);
                    }
                }
            }

            // The anchor is put back on the same row at its new position, keeping Shift ranges
            // consistent after sorting.
            if (selectedItem is not null)
            {
                SelectionModel.AnchorIndex = PlayerSeasons.IndexOf(selectedItem);
            }

            _ignoreNextSelection = false;

            // The chosen column and both orders are published after every sort, including the
            // automatic ones.
            _multiGameStateProvider.MultiplePlayersSavedOrdering.Send(new SavedMultiplePlayersColumnsOrdering()
            {
                MultiplePlayersColumns = column,
                SortOrderByPlayerName = SortOrderByPlayerName,
                SortOrderByTeamName = SortOrderByTeamName
            });
        }

        /// <summary>
        /// Only player rows are counted, so selected seasons alone leave the description empty.
        /// </summary>
        private void UpdateSelectedProperties()
        {
            int cnt = _allPlayerSeasons.OfType<PlayerSeasonLineViewModel>().Count(f => f.IsSelected);

            if (cnt == 0)
            {
                SelectedDescription = "";
            }
            else
            {
                // The leading comma lets this text be appended directly after other text.
                SelectedDescription = $", {cnt} {Master.SelectedMultiplePlayers}";
            }

            this.RaisePropertyChanged(nameof(AreAllSelected));
        }
    }
}
