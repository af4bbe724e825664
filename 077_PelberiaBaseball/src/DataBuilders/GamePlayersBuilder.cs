/*
 * Turns stored player and umpire records into a game model's team rosters, starting lineups and
 * umpire. TryToBuildGamePlayers walks the player records and adds each one to the home or away
 * team. It collects records with no lineup type as shift entries per side, and for operative data
 * gives pinch hitters that share a bat order the order zero. It can warn about duplicated orders
 * that remain, then hands both sides' entries to the game. Failures in the Try methods are
 * reported through ReportError against the shared game instead of being thrown; strict lineup
 * validation lowers several of them to warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Sport;
using static System.CommonContract;
using GamePlayer = Pelberia.Baseball.Model.Games.GamePlayer;
using BaseballGameUmpire = Pelberia.Baseball.DataContracts.Sport.BaseballGameUmpire;
using Game = Pelberia.Baseball.Model.Games.Game;

namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    ///     Game players builder.
    /// </summary>
    public sealed class GamePlayersBuilder : GameBuilderBase
    {
        private readonly Game                               _game;
        private readonly IEnumerable<BatballGamePlayer>     _rPlayers;
        private readonly IEnumerable<BaseballGameUmpire>    _rUmpires;

        /// <summary>
        ///     Initialize game instance.
        /// </summary>
        /// <param name="game">  Game.</param>
        /// <param name="source">Source.</param>
        public GamePlayersBuilder(Game game,
                                  DataSourceType source,
                                  IEnumerable<BatballGamePlayer> rPlayers,
                                  IEnumerable<BaseballGameUmpire> rUmpires)
            : base(source)
        {
            // Players are required, but umpires may be null, which BuildGameUmpire handles by
            // returning early.
            RequiresArgumentNotNull(game != null, nameof(game));
            RequiresArgumentNotNull(rPlayers != null, nameof(rPlayers));

            _game      = game;
            _rPlayers  = rPlayers;
            _rUmpires  = rUmpires;
        }

        /// <summary>
        ///     Strict lineup validation.
        /// </summary>
        public bool StrictLineupValidation { get; set; }

        private GamePlayer BuildGamePlayer(BatballGamePlayer dbGamePlayer)
        {
            // IsHome.Value and Player are used without checks, so this relies on BuildGamePlayers
            // having filtered out records lacking either. The roster position here comes from
            // CustomPosition.
            var team     = dbGamePlayer.IsHome.Value ? _game.HomeTeam : _game.AwayTeam;
            var gPlayer  = team.GetOrAddGamePlayer(dbGamePlayer.BuildEntityId(), dbGamePlayer.Player.BuildPlayer(), dbGamePlayer.Number, DirectConvertToFieldPosition(dbGamePlayer.CustomPosition));

            gPlayer.IsManuallyAdded = dbGamePlayer.LoggerCreated;

            return gPlayer;
        }

        private void TryToBuildGamePlayer(BatballGamePlayer dbGamePlayer)
        {
            try
            {
                BuildGamePlayer(dbGamePlayer);
            }
            catch (Exception lastError)
            {
                // Under strict validation, a failing record with no lineup type only yields a
                // warning; any other failure, and every failure without strict validation, is an
                // error.
                var errorSeverity = StrictLineupValidation && dbGamePlayer.Lineup == BaseballLineupType.None
                                        ? GameErrorSeverity.Warning
                                        : GameErrorSeverity.Error;

                ReportError(_game, errorSeverity, "Failed to build game player.", lastError, dbGamePlayer);
            }
        }

        private void BuildGamePlayers()
        {
            // Both sides are created up front so that indexing by team below never misses a key;
            // these lists become the starting lineup entries.
            var shiftInfos = new Dictionary<GameTeamType, List<GamePlayerShiftInfo>>
                {
                    { GameTeamType.Away, new List<GamePlayerShiftInfo>() },
                    { GameTeamType.Home, new List<GamePlayerShiftInfo>() },
                };

            // Records lacking IsHome or Player are skipped silently. A failed player build is
            // reported, but the record still reaches the lineup check below and can still become a
            // shift entry.
            foreach (var dbGamePlayer in _rPlayers.Where(p => p.IsHome != null && p.Player != null))
            {
                TryToBuildGamePlayer(dbGamePlayer);

                // Only records with lineup type None become shift entries. For example, a home
                // record with bat order 3 adds a Home entry with order 3, its Position as field
                // position and its CustomPosition as roster position.
                if (dbGamePlayer.Lineup == BaseballLineupType.None)
                {
                    var team = dbGamePlayer.IsHome.Value ? GameTeamType.Home : GameTeamType.Away;

                    shiftInfos[team].Add(new GamePlayerShiftInfo(dbGamePlayer.IsHome.Value ? GameTeamType.Home : GameTeamType.Away,
                                                                 dbGamePlayer.BatOrder,
                                                                 dbGamePlayer.Player.BuildPlayer(),
                                                                 DirectConvertToFieldPosition(dbGamePlayer.Position),
                                                                 DirectConvertToFieldPosition(dbGamePlayer.CustomPosition),
                                                                 dbGamePlayer.Number));
                }
            }

            // For operative data, pinch hitters sharing a positive bat order with another entry
            // are re-added with order 0. Example: two away entries at order 5, a shortstop and a
            // pinch hitter, form a group of two, so the pinch hitter's entry is replaced by one at
            // order 0 while the shortstop keeps 5.
            if (DataSource == DataSourceType.OperativeData)
            {
                foreach (var shiftInfo in shiftInfos)
                {
                    // ** These player orders are still scrambled ***.
                    var mixedOrderedPlayers = shiftInfo.Value.GroupBy(p => p.BatOrder)
                                                       .Where(g => g.Key > 0 && g.Count() > 1)
                                                       .SelectMany(g => g)
                                                       .Where(p => p.Position == FieldPosition.PinchHitter);

                    foreach (var tempPlayer in mixedOrderedPlayers)
                    {
                        shiftInfo.Value.Remove(tempPlayer);

                        shiftInfo.Value.Add(new GamePlayerShiftInfo(shiftInfo.Key,
                                                                    0,
                                                                    tempPlayer.Player,
                                                                    FieldPosition.PinchHitter,
                                                                    tempPlayer.RosterPosition,
                                                                    tempPlayer.Number));
                    }
                }
            }

            // Remaining duplicated bat orders, including repeats of order 0, only produce
            // warnings; two home entries both at order 0 yield one warning that names both
            // players.
            if (StrictLineupValidation)
            {
                foreach (var shiftInfo in shiftInfos)
                {
                    var wrongOrderedPlayers = shiftInfo.Value.GroupBy(p => p.BatOrder)
                                                       .Where(g => g.Count() > 1)
                                                       .ToDictionary(g => g.Key, g => g.ToArray());

                    foreach (var p in wrongOrderedPlayers)
                    {
                        ReportError(_game, GameErrorSeverity.Warning, $"{p.Value.Length} {shiftInfo.Key} starting lineup players have bat order {p.Key}: {String.Join(",", p.Value.Select(sh => sh.Player))}.");
                    }
                }
            }

            // Start orders can be different, each of 'em can have start order number and not sequential.
            _game.ChangeStartingLineups(shiftInfos[GameTeamType.Away].Concat(shiftInfos[GameTeamType.Home]));
        }

        /// <summary>
        /// Returns true once the lineups were handed to the game. Any exception escaping
        /// BuildGamePlayers is reported against this builder as a warning under strict validation,
        /// otherwise as an error, and the method returns false.
        /// </summary>
        public bool TryToBuildGamePlayers()
        {
            try
            {
                BuildGamePlayers();
                return true;
            }
            catch (Exception lastError)
            {
                var severity = StrictLineupValidation ? GameErrorSeverity.Warning : GameErrorSeverity.Error;
                ReportError(_game, severity, "Failed to build game players.", lastError, this);
                return false;
            }
        }

        private void BuildGameUmpire()
        {
            if (_rUmpires == null)
                return;

            // A single umpire is taken, as chosen by FindGameUmpire; when it finds none, the
            // game's umpire is left unchanged.
            var dbGameUmpire = _rUmpires.FindGameUmpire();

            if (dbGameUmpire != null)
                _game.Umpire = dbGameUmpire.Player.BuildUmpire();
        }

        /// <summary>
        /// A null umpire sequence counts as success; only an exception during building gives false,
        /// after being reported with the umpire records.
        /// </summary>
        public bool TryToBuildGameUmpires()
        {
            try
            {
                BuildGameUmpire();
                return true;
            }
            catch (Exception lastError)
            {
                ReportError(_game, "Failed to build game umpires.", lastError, _rUmpires);
                return false;
            }
        }

        /// <summary>
        /// Every position conversion in the instance methods goes through here, so a bad position
        /// is reported and becomes FieldPosition.None instead of aborting the player or lineup
        /// build.
        /// </summary>
        private FieldPosition DirectConvertToFieldPosition(MonikerRef position)
        {
            try
            {
                return position.ToFieldPosition(_game.IsBaseball());
            }
            catch (Exception ex)
            {
                ReportError(_game, "Failed to build field position.", ex, position);
                return FieldPosition.None;
            }
        }

        /// <summary>
        /// Static counterpart of BuildGamePlayer that always creates a new GamePlayer for the given
        /// team rather than getting or adding one. It converts CustomPosition without a catch, so
        /// conversion failures reach the caller, and it needs a non-null Player.
        /// </summary>
        public static GamePlayer BuildGamePlayerFromDbGamePlayer(BatballGamePlayer dbGamePlayer, GameTeam team, bool isBaseball)
        {
            return new GamePlayer(dbGamePlayer.BuildEntityId(), team, dbGamePlayer.Player.BuildPlayer(), dbGamePlayer.Number, dbGamePlayer.CustomPosition.ToFieldPosition(isBaseball))
            {
                IsManuallyAdded = dbGamePlayer.LoggerCreated
            };
        }
    }
}
