/*
 * Represents one side of a game: the game players it has registered, keyed by player id, and its
 * batting positions, keyed by bat order. It also holds deferred queries over the at-bats it hits
 * in and fields against, and reactive line-score counters. GetOrAddGamePlayer is the single entry
 * point that registers players; ChangeLineup calls it while applying lineup shift infos to
 * positions, with bat order 0 handled as the designated-player slot. CalculateStatistics rebuilds
 * the counters from the game's inning halves. Clear, ResetStartingLineup, RemoveShiftsAfter and
 * both Remove methods all change the same two dictionaries.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.Practice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Pelberia.Baseball.Model.Games
{
    public sealed partial class GameTeam : ReactiveObject, IReadOnlyGameTeam
    {
        public const int DefaultBattersCount = 9;

        /// <summary>
        /// Bat order 0 is treated by ChangeLineup as the designated-player slot. ChangeLineup and
        /// GetOrAddGameTeamPosition create entries on demand, and ResetStartingLineup replaces
        /// them.
        /// </summary>
        private readonly Dictionary<int, GameTeamPosition> _positionsByBatOrder = new Dictionary<int, GameTeamPosition>();

        /// <summary>
        /// Keyed by the string form of Player.Id. Only GetOrAddGamePlayer adds entries, and Players
        /// exposes the values.
        /// </summary>
        private readonly Dictionary<string, GamePlayer> _playersByPlayerId = new Dictionary<string, GamePlayer>();

        /// <summary>
        /// FindGamePlayerById falls back to this for the three parser data source types when a
        /// player id is not registered.
        /// </summary>
        public IEnumerable<GamePlayer> OriginalGamePlayers { get; set; } = Array.Empty<GamePlayer>();

        internal GameTeam(Model.Games.Game game, GameTeamType teamType, Team team = null)
        {
            Game = game;
            Team = team;

            // Both wrappers read the same positions but pick different shifts, the starting one or
            // the last one.
            StartingLineup = new GameTeamLineupWrapper(this, (gp) => gp.StartingLineupShift);
            LastLineup = new GameTeamLineupWrapper(this, (gp) => gp.LastShift);

            // The home team bats in bottom halves and the away team in top halves, so the two
            // cases swap which half feeds offence and which feeds defence. The LINQ queries are
            // deferred and run again on every enumeration. For any other team type both properties
            // stay null.
            switch (teamType)
            {
                case GameTeamType.Home:
                    OffenceAtBats = game.Innings.Select(i => i.Bottom).SelectMany(h => h.AtBats);
                    DefenceAtBats = game.Innings.Select(i => i.Top).SelectMany(h => h.AtBats);
                    break;
                case GameTeamType.Away:
                    OffenceAtBats = game.Innings.Select(i => i.Top).SelectMany(h => h.AtBats);
                    DefenceAtBats = game.Innings.Select(i => i.Bottom).SelectMany(h => h.AtBats);
                    break;
            }
        }

        /// <summary>
        /// Game containing this team
        /// </summary>
        public Game Game { get; }

        [Reactive]
        public partial Team Team { get; set; }

        /// <summary>
        /// Team is home team in the game
        /// </summary>
        public bool IsHomeTeam => this == Game.HomeTeam;

        /// <summary>
        /// Team is away team in the game
        /// </summary>
        public bool IsAwayTeam => this == Game.AwayTeam;

        /// <summary>
        /// Team type in the game
        /// </summary>
        public GameTeamType GameTeamType
        {
            get
            {
                // The home check comes first, so the home team is always Home. A batting practice
                // or bullpen session also reports Home for a team that is not the home team.
                if (IsHomeTeam ||
                    Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen))
                {
                    return GameTeamType.Home;
                }
                if (IsAwayTeam)
                {
                    return GameTeamType.Away;
                }
                return GameTeamType.None;
            }
        }

        /// <summary>
        /// At-bats done by this team
        /// </summary>
        public IEnumerable<AtBat> OffenceAtBats { get; }

        /// <summary>
        /// At-bats received by this team
        /// </summary>
        public IEnumerable<AtBat> DefenceAtBats { get; }

        internal IReadOnlyDictionary<int, GameTeamPosition> GameTeamPositions => _positionsByBatOrder;

        IReadOnlyGame IReadOnlyGameTeam.Game => Game;

        public IGameTeamLineup StartingLineup { get; }

        public IGameTeamLineup LastLineup { get; private set; }

        public IEnumerable<GamePlayer> Players => _playersByPlayerId.Values;

        /// <summary>
        /// Count of runs scored by this team
        /// </summary>
        [Reactive]
        public partial int RunsCount { get; set; }

        /// <summary>
        /// Count of hits achieved by this team
        /// </summary>
        [Reactive]
        public partial int HitsCount { get; set; }

        /// <summary>
        /// Count of errors in the fields
        /// </summary>
        [Reactive]
        public partial int ErrorsCount { get; set; }

        /// <summary>
        /// Count of home runs
        /// </summary>
        [Reactive]
        public partial int HomeRunsCount { get; set; }

        /// <summary>
        /// Count of stolen bases
        /// </summary>
        [Reactive]
        public partial int StolenBasesCount { get; set; }

        /// <summary>
        /// Count of strikeouts
        /// </summary>
        [Reactive]
        public partial int StrikeoutsCount { get; set; }

        /// <summary>
        /// Data source type of the game.
        /// </summary>
        public DataSourceType DataSourceType { get; set; }

        /// <summary>
        /// Looks the player up game-wide before creating one, so one player cannot join both teams.
        /// If an existing game player belongs to this team, it is returned unchanged, and number
        /// and rosterPosition are ignored. If it belongs to the other team, GamePlayerTeamException
        /// is thrown.
        /// </summary>
        public GamePlayer GetOrAddGamePlayer(EntityId gamePlayerId, Player player, int? number, FieldPosition rosterPosition)
        {
            ModelContract.RequiresArgumentNotNull(player != null, nameof(player));

            GamePlayer result;

            // In a practice session the lookup is limited to the side this team plays. Otherwise
            // it searches the whole game with team type None.
            if (Game.AggregateRootType == AggregateRootType.PracticeSession)
            {
                result = IsAwayTeam ? Game.FindAwayTeamPlayerById((string)player.Id) : Game.FindHomeTeamPlayerById((string)player.Id);
            } else
            {
                result = Game.FindGamePlayerById((string)player.Id, GameTeamType.None);
            }
            if (result == null)
            {
                // Only newly created players are registered here, and they are given the caller's
                // gamePlayerId.
                result = new Model.Games.GamePlayer(gamePlayerId, this, player, number, rosterPosition);
                _playersByPlayerId.Add((string)player.Id, result);
            }
            else if (result.GameTeam != this)
            {
                var ex = new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.AnotherTeam, string.Format("{0} already participates in the other game team.", player), "player", player?.ToString());
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// One new GUID string serves as both the game player id and the player id. The result is
        /// not added to _playersByPlayerId, so FindGamePlayerById and Players will not see it.
        /// </summary>
        public GamePlayer CreateFakePlayer(EntityId sport)
        {
            var newId = Guid.NewGuid().ToString();
            return new Model.Games.GamePlayer(
                new EntityId(newId),
                this,
                new Player(new EntityId(newId), sport),
                null,
                FieldPosition.None
            );
        }

        public GamePlayer FindGamePlayerById(string playerId)
        {
            // A null playerId makes TryGetValue throw ArgumentNullException.
            _playersByPlayerId.TryGetValue(playerId, out var result);

            switch (DataSourceType)
            {
                case DataSourceType.PelberiaPitchCharts:
                case DataSourceType.ParserMLB:
                case DataSourceType.ParserNCAA:
                    // The fallback matches an external source id whose type comes from
                    // DataSourceType.ToExternalSourceType() and whose value equals playerId. For
                    // other data source types a missing id just returns null.
                    result = result ?? OriginalGamePlayers.FirstOrDefault(p => p.Player.ExternalSourceIds.Any(x => x.Type == DataSourceType.ToExternalSourceType() && x.Value == playerId));
                    break;
            }

            return result;
        }

        [Obsolete("Use Players collection instead.")]
        public GamePlayer FindGamePlayerByName(string fullName)
        {
            // Linear scan; if two players share a full name, the first one in dictionary order
            // wins.
            return _playersByPlayerId.Values.FirstOrDefault(gp => gp.Player.FullName == fullName);
        }

        internal void ChangeLineup(IEnumerable<IGamePlayerShiftInfo> nextLineup, ChangeLineupMode mode, CompositeLineupChange change, Action<CompositeLineupChange> reportLineupChangeToCheckIfEmpty = null)
        {
            var areThereExistingPitchEvents = Game.PitchEvents.Any();
            // Only a starting lineup set before any pitch event removes positions. Any bat order
            // not named in nextLineup loses its position at the end.
            bool forceRemoveAllShifts = mode == ChangeLineupMode.Start && !areThereExistingPitchEvents;

            HashSet<int> batOrdersToSearch = null;
            if (forceRemoveAllShifts)
            {
                // Every existing bat order starts as a removal candidate, and each shift info for
                // this team takes its bat order off the list.
                batOrdersToSearch = new HashSet<int>(_positionsByBatOrder.Keys);
            }
            // Read once before the loop. A bat order 0 position created during this call therefore
            // leaves designatedPlayerPosition null, and the DP checks below are skipped.
            _positionsByBatOrder.TryGetValue(0, out var designatedPlayerPosition);

            // With no change the comparison base is the starting lineup. Otherwise it is a
            // snapshot of the lineup the change reports for this team type.
            var previousLineupShifts = (change == null) ? StartingLineup : change.GetLineupAfter(GameTeamType).GetSnapshot();
            // Shift infos for the other team are ignored.
            foreach (var shiftInfo in nextLineup.Where((sh) => sh.GameTeamType == GameTeamType))
            {
                if (forceRemoveAllShifts)
                {
                    batOrdersToSearch.Remove(shiftInfo.BatOrder);
                }

                // A position is created even when the shift info has no player, because SetShift
                // is skipped only later.
                if (!_positionsByBatOrder.TryGetValue(shiftInfo.BatOrder, out var position))
                {
                    position = new GameTeamPosition(this, shiftInfo.BatOrder);
                    _positionsByBatOrder.Add(shiftInfo.BatOrder, position);
                }

                GamePlayer prevPlayerOnBatOrder = null;
                // Both flags default to true and are passed straight to SetShift. The two branches
                // below can only turn one of them off.
                var removeDesignatedPlayerOnSameBatOrder = true;
                var removeSameDesignatedPlayerOnPreviousBatOrder = true;
                if (shiftInfo.BatOrder == 0)
                {
                    // check if the same player that we are now moving to designated player already hit in the lineup and should therefore be removed from it now
                    var prevShift = previousLineupShifts.FindGamePlayerShift(shiftInfo.Player != null ? (string)shiftInfo.Player.Id : null);
                    // A player moving into the designated slot who already held a positive bat
                    // order keeps that batting spot. The earlier game player is passed to
                    // SetShift.
                    if (prevShift != null && prevShift.BatOrder > 0)
                    {
                        removeDesignatedPlayerOnSameBatOrder = false;
                        prevPlayerOnBatOrder = prevShift.GamePlayer;
                    }
                } else if (shiftInfo.Position == FieldPosition.DesignatedPlayer || shiftInfo.Position == FieldPosition.DesignatedHitter)
                {
                    // The previous occupant of this bat order appears at bat order 0 for this team
                    // in nextLineup, so it is being moved to the designated slot. Its designated
                    // shift must not be removed.
                    var prevShiftOnBatOrder = previousLineupShifts[shiftInfo.BatOrder];
                    if (prevShiftOnBatOrder != null && nextLineup.Any(sh => sh.GameTeamType == shiftInfo.GameTeamType && sh.BatOrder == 0 && object.Equals(sh.Player, prevShiftOnBatOrder.Player)))
                    {
                        // check if the same player that we are moving from designated player on this bat order will be used as designated player on a different bat order in this change
                        removeSameDesignatedPlayerOnPreviousBatOrder = false;
                    }
                }

                if (shiftInfo.Player != null)
                {
                    // New game players created from a lineup change get EntityId.Empty as their
                    // id.
                    var player = GetOrAddGamePlayer(EntityId.Empty, shiftInfo.Player, shiftInfo.Number, shiftInfo.RosterPosition);
                    position.SetShift(player, shiftInfo.Position, change, removeDesignatedPlayerOnSameBatOrder, removeSameDesignatedPlayerOnPreviousBatOrder, reportLineupChangeToCheckIfEmpty, prevPlayerOnBatOrder);

                    // Only batting slots are checked, and only when a designated slot existed
                    // before this call.
                    if (shiftInfo.BatOrder > 0 && designatedPlayerPosition != null)
                    {
                        // remove the same player playing both designated + position
                        var designatedShift = (change == null) ? designatedPlayerPosition.StartingLineupShift : designatedPlayerPosition.GetShiftBefore(change, true);
                        // The same game player is now both designated player and batter, so the
                        // designated slot is cleared to a null player with FieldPosition.None.
                        if (designatedShift?.GamePlayer == player)
                        {
                            designatedPlayerPosition.SetShift(null, FieldPosition.None, change, false, false, reportLineupChangeToCheckIfEmpty);

                            GamePlayerShiftEx insertAfterShift;
                            // With a change, the anchor is the shift following the designated
                            // slot's shift after the change. In Start mode without a change it is
                            // the starting shift, or the first shift if that is missing. Any other
                            // mode without a change throws.
                            if (change != null)
                            {
                                insertAfterShift = designatedPlayerPosition.GetShiftAfter(change).NextShift;
                            }
                            else if (mode == ChangeLineupMode.Start)
                            {
                                insertAfterShift = designatedPlayerPosition.StartingLineupShift ?? designatedPlayerPosition.FirstShift;
                            } else
                            {
                                throw new NotSupportedException($"Mode {mode} without {nameof(CompositeLineupChange)} is not supported.");
                            }
                            // Pitch events are reassigned only when there is no following shift or
                            // that shift already holds a player.
                            if (insertAfterShift == null || insertAfterShift.GamePlayer != null)
                            {
                                GamePlayerShiftEx insertBeforeShift;
                                if (change != null)
                                {
                                    insertBeforeShift = position.GetShiftAfter(change);
                                }
                                else if (mode == ChangeLineupMode.Start)
                                {
                                    insertBeforeShift = position.StartingLineupShift;
                                } else
                                {
                                    throw new NotSupportedException($"Mode {mode} without {nameof(CompositeLineupChange)} is not supported.");
                                }

                                // Moves the designated player into the pitch events between the
                                // anchor's start (null when there is no anchor) and the batting
                                // position's shift.
                                GameTeamPosition.ReplacePlayerInNextPitchEvents(designatedShift.GamePlayer, change, insertAfterShift?.Start, insertBeforeShift, true, true);
                            }
                        }
                    }
                }
            }
            // The previous lineup had a designated player, but nextLineup gives this team no bat
            // order 0 entry, so the slot is cleared.
            if (designatedPlayerPosition != null && previousLineupShifts[0] != null && !nextLineup.Any(sh => sh.BatOrder == 0 && sh.GameTeamType == GameTeamType))
            {
                designatedPlayerPosition.SetShift(null, FieldPosition.None, change, false, false, reportLineupChangeToCheckIfEmpty);
            }

            if (forceRemoveAllShifts)
            {
                // Example: positions exist for bat orders 1 to 10 and nextLineup covers 1 to 9;
                // only position 10 is removed.
                foreach (var batOrder in batOrdersToSearch)
                {
                    _positionsByBatOrder.Remove(batOrder);
                }
            }
        }

        internal void RemoveShiftsAfter(IAtBatEvent change)
        {
            // Each position trims its own shifts; the players dictionary is left as it is.
            foreach (var gameTeamPos in _positionsByBatOrder.Values)
            {
                gameTeamPos.RemoveShiftsAfter(change);
            }
        }

        /// <summary>
        /// Returns an empty array for anything that is not a practice session. Special players are
        /// added in a fixed order: coach, then machine (both as Pitcher), then ghost runners as
        /// FieldPosition.None. idGenerator is called once for every special player, even when an
        /// existing game player is returned and the id goes unused.
        /// </summary>
        public IReadOnlyCollection<GamePlayer> GetOrAddSpecialPlayersInRoster(Func<EntityId> idGenerator = null)
        {
            var practice = this.Game as Model.Practice.PracticeSession;
            if (practice == null)
            {
                return System.Array.Empty<GamePlayer>();
            }
            if (idGenerator == null)
            {
                idGenerator = () => EntityId.Empty;
            }
            var res = new List<GamePlayer>();
            // Selects the baseball or non-baseball variant of each special player.
            var isBaseball = this.Game.IsBaseball();
            if (PracticeCoach.IsForPractice(practice.PracticeType))
            {
                res.Add(GetOrAddGamePlayer(idGenerator(), PracticeCoach.ForSport(isBaseball), null, FieldPosition.Pitcher));
            }
            if (PracticeMachine.IsForPractice(practice.PracticeType))
            {
                res.Add(GetOrAddGamePlayer(idGenerator(), PracticeMachine.ForSport(isBaseball), null, FieldPosition.Pitcher));
            }
            res.AddRange(GhostRunner.ForPractice(practice.PracticeType, isBaseball).Select(ghost => GetOrAddGamePlayer(idGenerator(), ghost, null, FieldPosition.None)));
            return res;
        }

        internal void CalculateStatistics(ScoreAndStatistics scoreWithStats = null)
        {
            // Without seeded totals every counter starts at zero. With them, each counter except
            // runs starts from this side's totals in scoreWithStats.
            if (scoreWithStats == null)
            {
                RunsCount = 0;
                HitsCount = 0;
                ErrorsCount = 0;
                HomeRunsCount = 0;
                StrikeoutsCount = 0;
                StolenBasesCount = 0;
            }
            else
            {
                // Runs are always rebuilt from the inning-half scores and never taken from the
                // seed.
                RunsCount = 0;
                HitsCount = this.IsHomeTeam ? scoreWithStats.HomeTeamHitsCount : scoreWithStats.AwayTeamHitsCount;
                ErrorsCount = this.IsHomeTeam ? scoreWithStats.HomeTeamErrorsCount : scoreWithStats.AwayTeamErrorsCount;
                HomeRunsCount = this.IsHomeTeam ? scoreWithStats.HomeTeamHomeRunsCount : scoreWithStats.AwayTeamHomeRunsCount;
                StrikeoutsCount = this.IsHomeTeam ? scoreWithStats.HomeTeamStrikeoutsCount : scoreWithStats.AwayTeamStrikeoutsCount;
                StolenBasesCount = this.IsHomeTeam ? scoreWithStats.HomeTeamStolenBasesCount : scoreWithStats.AwayTeamStolenBasesCount;
            }
            foreach (var inningHalf in Game.InningHalves)
            {
                // Runs, hits, strikeouts, home runs and stolen bases count only in halves where
                // this team bats. Errors count only in halves where it fields.
                if (inningHalf.OffenseTeam == this)
                {
                    RunsCount += inningHalf.Score;
                }

                foreach (var atBat in inningHalf.AtBats)
                {
                    if (inningHalf.OffenseTeam == this)
                    {
                        // An at-bat counts as either a hit or a strikeout, never both. The
                        // home-run check below is independent of that branch. Example: a seeded
                        // hits total of 3 plus two hit at-bats gives 5.
                        if (atBat.Result.IsHit())
                        {
                            HitsCount++;
                        }
                        else if (atBat.Result.IsStrikeout())
                        {
                            StrikeoutsCount++;
                        }

                        if (atBat.Result.IsHomeRun())
                        {
                            HomeRunsCount++;
                        }

                        StolenBasesCount += atBat.BaseRunnings.Count(br => br.Result.IsStolenBase());
                    }
                    else
                    {
                        // Errors are summed per pitch event across every at-bat the team fields
                        // against.
                        ErrorsCount += atBat.PitchEvents.Sum(pe => pe.ErrorsCount);
                    }
                }
            }
            // The counter setters above have already fired along the way. These calls announce the
            // final values again for all six counters, even ones that ended where they started.
            this.RaisePropertyChanged("RunsCount");
            this.RaisePropertyChanged("HitsCount");
            this.RaisePropertyChanged("ErrorsCount");
            this.RaisePropertyChanged("HomeRunsCount");
            this.RaisePropertyChanged("StrikeoutsCount");
            this.RaisePropertyChanged("StolenBasesCount");
        }

        /// <summary>
        /// Resets only the counters. Players, positions and at-bats are untouched, and no extra
        /// notifications are raised.
        /// </summary>
        public void ClearLineScore()
        {
            RunsCount = 0;
            HitsCount = 0;
            ErrorsCount = 0;
            HomeRunsCount = 0;
            StolenBasesCount = 0;
            StrikeoutsCount = 0;
        }

        public override string ToString()
        {
            // Returns null when no Team is set.
            return Team?.Name;
        }

        /// <summary>
        /// The first character picks the team and the rest must parse as an integer. For example,
        /// "H3" gives (Home, 3) and "A0" gives (Away, 0). Parsing happens before the letter check,
        /// so "Hx" throws FormatException, "X3" throws ArgumentException and an empty string throws
        /// from Substring.
        /// </summary>
        public static Tuple<GameTeamType, int> ParseBatOrder(string abbreviation)
        {
            int number = int.Parse(abbreviation.Substring(1));

            GameTeamType gameTeamType;
            switch (abbreviation[0])
            {
                case 'A': gameTeamType = GameTeamType.Away; break;
                case 'H': gameTeamType = GameTeamType.Home; break;
                default: throw new ArgumentException("Cannot parse '" + abbreviation + "' to game team and bat ordr.", nameof(abbreviation));
            }
            return new Tuple<GameTeamType, int>(gameTeamType, number);
        }

        internal void Clear()
        {
            // Empties both dictionaries; counters, OriginalGamePlayers and the data source type
            // stay as they are.
            _positionsByBatOrder.Clear();
            _playersByPlayerId.Clear();
        }

        internal void ResetStartingLineup()
        {
            // Each bat order found in the starting lineup gets a fresh position built from that
            // entry's game player and field position. Bat orders missing from the starting lineup
            // keep their current position objects.
            foreach (var position in StartingLineup)
            {
                var newPosition = new GameTeamPosition(this, position.BatOrder, position.GamePlayer, position.Position);
                _positionsByBatOrder[position.BatOrder] = newPosition;
            }
        }

        internal GameTeamPosition GetOrAddGameTeamPosition(int batOrder)
        {
            // Same on-demand creation that ChangeLineup uses, but for callers that supply only a
            // bat order.
            if (!_positionsByBatOrder.TryGetValue(batOrder, out var pos))
            {
                pos = new GameTeamPosition(this, batOrder);
                _positionsByBatOrder.Add(batOrder, pos);
            }
            return pos;
        }

        internal void Remove(GamePlayer player)
        {
            // Removes the player without checking whether it still has shifts.
            _playersByPlayerId.Remove((string)player.Player.Id);
        }

        public bool Remove(string playerId)
        {
            // Removal is refused (returns false) when the id is unknown or the player still has
            // any shift.
            if (_playersByPlayerId.TryGetValue(playerId, out var player)
                && !player.Shifts.Any())
            {
                return _playersByPlayerId.Remove(playerId);
            }
            return false;
        }
    }
}
