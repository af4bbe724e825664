/*
 * A data filter whose facets are player seasons taken from multi-game at-bat events, with
 * PlayerType choosing which role's players each event contributes. BuildDistinctValues runs every
 * event through GetPlayers, turns each player into a PlayerSeasonId and drops repeats to form the
 * facet values. Selections are written to and read back from a shared DataFilterSelectionState,
 * matched by player type. A token built from the surrounding filters' expression is kept next to
 * LoadedData, and ClearLoadedData resets both together.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using MultiGameResources = Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.FilteringModel;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters
{
    public class MultiplePlayersFilter
        : PlayerSeasonsFilterBase, ILoadableFacetWithData<PlayerSeasonId, IEnumerable<Player>>, ILoadableDataFilter, ILazyUpdateStateDataFilter
    {
        private readonly int _key;
        private readonly DataFilter _dataFilter;

        public override bool IsValid => true;
        public override bool IsServerFilter => false;
        public IEnumerable<Player>? LoadedData { get; set; }
        public object? LoadedToken { get; set; }

        public object? CreateLoadedToken(IDataFilter filter)
        {
            // The argument is cast with a null-forgiving operator, so anything that is not a
            // DataFilter fails with a NullReferenceException.
            var baseFilter = filter as DataFilter;

            // This filter and every empty multiple-players filter are left out, so the token
            // reflects only the other filters. Changing this filter's own selection therefore
            // leaves the token the same.
            var curMultiplePlayersFilters = baseFilter!.MultiplePlayersFilters
                .Where(pf => ReferenceEquals(pf, this) || pf.IsEmpty)
                .ToArray();

            var stringExpression = baseFilter
                .Filters
                .Except(curMultiplePlayersFilters)
                .GetStringExpression();

            return Tuple.Create(baseFilter.DataSourceType, stringExpression);
        }

        internal MultiplePlayersFilter(DataFilter dataFilter, int key)
        {
            ArgumentNullException.ThrowIfNull(dataFilter);
            _dataFilter = dataFilter;
            _key = key;
            // A facet stays visible while it has matches or is selected, so a selected player with
            // a count of zero can still be unchecked.
            VisibleFacetsFilter = f => f.Count > 0 || f.IsSelected;
            InitDefault();
        }




        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            // The state is matched on player type only, not on Key, and the first match wins. With
            // PlayerType None no state matches, so nothing is restored.
            var state = source.State.MultiplePlayersStates?.FirstOrDefault(st => PlayerType != PlayerFilterType.None && st.PlayerType == PlayerType);
            if (state is null)
                return;

            // When there are no facets yet, they are built from the saved seasons so the indexer
            // below has entries to select.
            if (AllFacets.IsEmpty)
                CreateFacets(state.PlayerSeasons.ToArray());

            foreach (var playerSeasonIdsGroup in state.PlayerSeasons)
                this[playerSeasonIdsGroup] = true;
        }


        public override string Summary => $"\n{GetPlayersTypeToString(PlayerType)}: {base.Summary}";

        public string PdfSummary => $"\n{GetPlayersTypeToString(PlayerType)}: {ShortSummary}";



        public bool LazyUpdateState => true;


        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            // An empty filter writes no state, and the list on the shared state is only created
            // when there is something to add.
            if (IsEmpty)
                return;

            selectionState.MultiplePlayersStates ??= [];
            selectionState.MultiplePlayersStates.Add(new MultiplePlayerSelectionState
            {
                PlayerType = PlayerType,
                Key = _key,
                PlayerSeasons = Selected.ToArray(),
            });
        }



        public void ClearLoadedData()
        {
            LoadedToken = null;
            LoadedData = null;
        }


        public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
        {
            // Facet updating is turned on only when a player role has been chosen.
            TryUpdateFacets = PlayerType != PlayerFilterType.None;
            base.CreateFacets(items, preserveSelection);
        }


        /// <summary>
        /// Fake players are never yielded. Apart from pitchers, each role first asks
        /// IsPracticeSessionFiltered about the game's session type with its own set of practice
        /// types, and yields nothing when that returns true.
        /// </summary>
        private IEnumerable<IReadOnlyGamePlayer> GetPlayers(IMultiGameAtBatEvent atBatEvent)
        {
            switch (PlayerType)
            {
                case PlayerFilterType.Pitcher:
                    if (atBatEvent.PitcherShift?.GamePlayer is { } pitcher && pitcher.Player.IsFakePlayer() is false)
                        yield return atBatEvent.PitcherShift.GamePlayer;
                    break;
                case PlayerFilterType.Batter:
                    if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                            PracticeSessionType.SimGame,
                            PracticeSessionType.Situation) is false
                        && atBatEvent.BatterShift?.GamePlayer is { } batter
                        && batter.Player.IsFakePlayer() is false)
                    {
                        yield return atBatEvent.BatterShift.GamePlayer;
                    }

                    break;
                case PlayerFilterType.Fielder:
                    if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                            PracticeSessionType.SimGame) is false
                        && atBatEvent.Fielders.Where(f => f?.Fielder != null && f.Fielder.Player.IsFakePlayer() is false).Distinct().ToArray() is { } fielders
                        && fielders.Length > 0)
                    {
                        foreach (var fielder in fielders)
                        {
                            yield return fielder.Fielder;
                        }
                    }

                    break;
                case PlayerFilterType.Baserunner:
                    if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                            PracticeSessionType.SimGame) is false)
                    {
                        // Every runner on base when the at-bat starts counts as a baserunner, as
                        // long as it is not null and not fake.
                        foreach (var runner in atBatEvent.StartRunnersOnBase.Runners.Select(r => r?.GamePlayer)
                                     .Where(r => r is not null && r.Player.IsFakePlayer() is false))
                        {
                            yield return runner!;
                        }

                        // The batter also counts as a baserunner when the result is not a strike
                        // and one of the base-running entries has the batter's player id, for
                        // example after reaching first on a hit.
                        if (atBatEvent.BatterShift?.GamePlayer is { } batter1
                            && batter1.Player.IsFakePlayer() is false
                            && atBatEvent.Result.IsStrike() is false
                            && atBatEvent.BaseRunnings.Any(br => br.Runner.Player.Id.Equals(atBatEvent.BatterShift?.GamePlayer.Player.Id)))
                        {
                            yield return atBatEvent.BatterShift.GamePlayer;
                        }
                    }

                    break;
                case PlayerFilterType.Catcher:
                    if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                            PracticeSessionType.SimGame,
                            PracticeSessionType.Bullpen) is false
                        && atBatEvent.CatcherShift?.GamePlayer is { } catcher
                        && catcher.Player.IsFakePlayer() is false)
                    {
                        yield return atBatEvent.CatcherShift.GamePlayer;
                    }

                    break;
                default:
                    yield break;
            }
        }



        protected override IEnumerable<PlayerSeasonId> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
        {
            // GroupBy followed by taking each Key removes duplicates, so a player seen in 40
            // events adds one facet value. A null input gives an empty result.
            return items is not null
                ? items.SelectMany(GetPlayers).Where(p => p is not null).Select(PlayerSeasonId.From).GroupBy(ps => ps).Select(gr => gr.Key).ToArray()
                : [];
        }
        internal static string GetPlayersTypeToString(PlayerFilterType playerType)
        {
            return playerType switch
            {
                PlayerFilterType.Pitcher => MultiGameResources.DataFilter.Pitchers,
                PlayerFilterType.Batter => MultiGameResources.DataFilter.Batters,
                PlayerFilterType.Baserunner => MultiGameResources.DataFilter.Baserunners,
                PlayerFilterType.Fielder => MultiGameResources.DataFilter.Fielders,
                PlayerFilterType.Catcher => MultiGameResources.DataFilter.Catchers,
                _ => throw new NotSupportedException<PlayerFilterType>(playerType),
            };
        }
    }
}
