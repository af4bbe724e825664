/*
 * Builds BasketballGameStats for one game from per-team CustomReport rows. It either wraps two
 * ready reports or pairs target and opponent rows by a key. The three keyed methods share one
 * pattern: index each side's reports by play type, shot type or jumper distance, sum each side's
 * possessions over every report, and return stats without detail when either sum is zero.
 * Otherwise a local function looks up a fixed list of ids through the private Create helpers,
 * which fill a missing side with an Empty stat so each detail entry always has both sides.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting
{
    public class BasketballGameStatsFactory : IBasketballGameStatsFactory
    {
        /// <summary>
        /// Passes both reports through unchanged; unlike the keyed methods below, no possessions
        /// check is made here.
        /// </summary>
        public BasketballGameStats GetGameStat(Game game, Team targetTeam, Team opponentTeam, CustomReport targetTeamStats, CustomReport opponentTeamStats)
        {
            return new BasketballGameStats(game, targetTeam, opponentTeam, targetTeamStats, opponentTeamStats);
        }

        public BasketballGameStats GetGamePlayTypesStat(Game game, Team targetTeam, Team opponentTeam, IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats)
        {
            // ToDictionary throws ArgumentException if two reports share the same Plays0 value, so
            // each side may hold at most one report per play type.
            var targetTeamStatsDict = targetTeamStats.ToDictionary(s => s.id.Plays0, s => s);
            var opponentTeamStatsDict = opponentTeamStats.ToDictionary(s => s.id.Plays0, s => s);
            // Totals count every report on the side, including ones whose play type is never
            // looked up below; Enumerable.Sum on int is checked and throws OverflowException on
            // overflow. Example: possessions 12, 30 and 0 give 42.
            var tTotalPossessions = targetTeamStats.Sum(s => s.possessions);
            var oTotalPossessions = opponentTeamStats.Sum(s => s.possessions);
            
            // A side with no possessions yields a stats object carrying only the game and teams,
            // with no play-type data; an empty collection sums to 0 and lands here too.
            if (tTotalPossessions == 0 || oTotalPossessions == 0)
            {
                return new BasketballGameStats(game, targetTeam, opponentTeam);
            }

            // The ten ids are passed positionally, so their order must match the PlayTypeGameStats
            // constructor parameters.
            var playTypeGameStats = new PlayTypeGameStats(
                GetPlayT(102),
                GetPlayT(90),
                GetPlayT(69),
                GetPlayT(70),
                GetPlayT(73),
                GetPlayT(38),
                GetPlayT(36),
                GetPlayT(64),
                GetPlayT(11),
                GetPlayT(60));
            
            return new BasketballGameStats(game, targetTeam, opponentTeam, playTypeStats: playTypeGameStats);

            // The local function captures both dictionaries and both totals, so every id is
            // resolved against the same data.
            GameValuePlayTypeStat GetPlayT(int playTypeId) =>
                CreateGameValuePlayTypeStat(targetTeamStatsDict, opponentTeamStatsDict, playTypeId, tTotalPossessions, oTotalPossessions);
        }

        public BasketballGameStats GetGameShotTypesStat(Game game, Team targetTeam, Team opponentTeam, IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats)
        {
            // Reports with a null Shot are dropped before indexing because ToDictionary rejects
            // null keys; they still count toward the possession totals below.
            var targetTeamStatsDict = targetTeamStats.Where(s => s.id.Shot != null).ToDictionary(s => s.id.Shot, s => s);
            var opponentTeamStatsDict = opponentTeamStats.Where(s => s.id.Shot != null).ToDictionary(s => s.id.Shot, s => s);
            var tTotalPossessions = targetTeamStats.Sum(s => s.possessions);
            var oTotalPossessions = opponentTeamStats.Sum(s => s.possessions);
            
            if (tTotalPossessions == 0 || oTotalPossessions == 0)
            {
                return new BasketballGameStats(game, targetTeam, opponentTeam);
            }
            
            // Six shot ids in the positional order of the ShotTypeGameStats constructor; an id
            // absent from a side becomes ShotStat.Empty for that side.
            var shotTypeGameStats = new ShotTypeGameStats(
                GetStT(428u),
                GetStT(430u),
                GetStT(427u),
                GetStT(424u),
                GetStT(423u),
                GetStT(406u));
            
            return new BasketballGameStats(game, targetTeam, opponentTeam, shotTypeStats:shotTypeGameStats);

            GameValueShotStat GetStT(uint statId) =>
                CreateGameValueShotStat(targetTeamStatsDict, opponentTeamStatsDict, statId, tTotalPossessions, oTotalPossessions);
        }

        public BasketballGameStats GetGameShotDistancesStat(Game game, Team targetTeam, Team opponentTeam, IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats)
        {
            // Same pattern keyed by JumperDistance: null distances are left out of the lookup but
            // not out of the totals, and duplicate distances make ToDictionary throw.
            var targetTeamStatsDict = targetTeamStats.Where(s => s.id.JumperDistance != null).ToDictionary(s => s.id.JumperDistance, s => s);
            var opponentTeamStatsDict = opponentTeamStats.Where(s => s.id.JumperDistance != null).ToDictionary(s => s.id.JumperDistance, s => s);
            var tTotalPossessions = targetTeamStats.Sum(s => s.possessions);
            var oTotalPossessions = opponentTeamStats.Sum(s => s.possessions);
            
            if (tTotalPossessions == 0 || oTotalPossessions == 0)
            {
                return new BasketballGameStats(game, targetTeam, opponentTeam);
            }

            // Ids 3, 2 and 1 are looked up in that order, matching the ShotDistanceGameStats
            // constructor positions.
            var shotDistanceGameStats = new ShotDistanceGameStats(
                GetStD(3u),
                GetStD(2u),
                GetStD(1u));
            
            return new BasketballGameStats(game, targetTeam, opponentTeam, shotDistanceStats:shotDistanceGameStats);

            GameValueShotStat GetStD(uint statId) =>
                CreateGameValueShotStat(targetTeamStatsDict, opponentTeamStatsDict, statId, tTotalPossessions, oTotalPossessions);
        }

        /// <summary>
        /// Pairs the target and opponent rows for one play type. Each side is converted with its
        /// own total possessions, and a missing row or a null conversion result falls back to
        /// PlayTypeStat.Empty.
        /// </summary>
        private GameValuePlayTypeStat CreateGameValuePlayTypeStat(Dictionary<int, CustomReport> targetDictionary,
            Dictionary<int, CustomReport> opponentDictionary, int playTypeId, int targetTotalPossessions, int opponentTotalPossessions)
        {
            var targetStat =
                targetDictionary.ContainsKey(playTypeId)
                    ? targetDictionary[playTypeId]
                    : null;
            var opponentStat =
                opponentDictionary.ContainsKey(playTypeId) ? opponentDictionary[playTypeId] : null;

            return new GameValuePlayTypeStat(
                targetStat?.ToPlayTypeStat(targetTotalPossessions) ?? PlayTypeStat.Empty,
                opponentStat?.ToPlayTypeStat(opponentTotalPossessions) ?? PlayTypeStat.Empty);
        }

        /// <summary>
        /// Shot counterpart of the play-type helper: statId widens implicitly to uint? for the
        /// lookup, and a side without a row gets ShotStat.Empty.
        /// </summary>
        private GameValueShotStat CreateGameValueShotStat(Dictionary<uint?, CustomReport> targetDictionary,
            Dictionary<uint?, CustomReport> opponentDictionary, uint statId, int targetTotalPossessions, int opponentTotalPossessions)
        {
            var targetStat =
                targetDictionary.ContainsKey(statId)
                    ? targetDictionary[statId]
                    : null;
            var opponentStat =
                opponentDictionary.ContainsKey(statId) ? opponentDictionary[statId] : null;

            return new GameValueShotStat(
                targetStat?.ToShotStat(targetTotalPossessions) ?? ShotStat.Empty,
                opponentStat?.ToShotStat(opponentTotalPossessions) ?? ShotStat.Empty);
        }
    }
}
