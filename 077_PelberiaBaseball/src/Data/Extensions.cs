/*
 * Holds stateless extension helpers for baseball data. They test document references for
 * emptiness, decide which event kinds may end an at-bat, and match leagues and competitions
 * against fixed constants or names. They also walk back through earlier at-bats to find where an
 * update should start, and compare a game's team totals and inning scores with a line score. The
 * rest map API entities and source-type values into their API-side forms. The at-bat search reads
 * the game through its previous and next at-bat links and the database event ids stored on each
 * at-bat.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using LineScore = LanvaLix.Sport.Baseball.LineScore;
using ExternalSourceType = LanvaLix.Sport.ExternalSourceType;
using Competition = Pelberia.Baseball.Model.Games.Competition;
using Game = Pelberia.Baseball.Model.Games.Game;
using League = Pelberia.Baseball.Model.Games.League;
using RunType = Pelberia.Baseball.Model.Games.RunType;

namespace Pelberia.Baseball.Data
{
    [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
    public static partial class Extensions
    {
        /// <summary>
        /// Null counts as empty. Otherwise a reference is empty only when its string Id is null or
        /// empty and its numeric Iid is zero, so setting either key makes it non-empty.
        /// </summary>
        public static bool IsEmpty(this DocumentRef value) => value == null ? true : string.IsNullOrEmpty(value.Id) && value.Iid == 0;

        /// <summary>
        /// Only pitch events and OtherEvent instances qualify, and every other at-bat event type
        /// returns false.
        /// </summary>
        public static bool CanBeLastDbEventInAtBat(this IAtBatEvent abEvent)
        {
            return abEvent is IPitchEvent || abEvent is OtherEvent;
        }

        /// <summary>
        /// Answers the same question for the stored event kind: five kinds qualify and any other
        /// value returns false.
        /// </summary>
        public static bool CanBeLastDbEventInAtBat(this EventType dbEventType)
        {
            switch (dbEventType)
            {
                case EventType.Pitch:
                case EventType.Other:
                case EventType.UmpireChange:
                case EventType.StartAtBat:
                case EventType.Combined:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Two leagues match when any one of four keys agrees: the whole Id, its Iid, the Name or
        /// the Abbreviation. A league with only a matching name therefore still equals the
        /// constant. Both arguments must be non-null.
        /// </summary>
        private static bool AreEqual(League a, League b)
        {
            return a.Id == b.Id || a.Id.Iid == b.Id.Iid || a.Name == b.Name || a.Abbreviation == b.Abbreviation;
        }

        /// <summary>
        /// All four league tests here delegate to AreEqual against the matching DbConstants league.
        /// </summary>
        internal static bool IsMLB(this League league) => AreEqual(league, DbConstants.Leagues.Mlb);

        internal static bool IsMiLB(this League league) => AreEqual(league, DbConstants.Leagues.Milb);

        internal static bool IsCollege(this League league) => AreEqual(league, DbConstants.Leagues.College);

        internal static bool IsNPB(this League league) => AreEqual(league, DbConstants.Leagues.Npb);

        /// <summary>
        /// KBO has no DbConstants entry here, so it is matched directly by Iid, Name or
        /// Abbreviation.
        /// </summary>
        internal static bool IsKBO(this League league) => league.Id.Iid == 105 || league.Name == "KBO" || league.Abbreviation == "KBO";

        /// <summary>
        /// Only the regular season is matched against a constant, by Id, Iid or Name. The
        /// competition tests below compare the Name text alone, with the case-sensitive string ==.
        /// </summary>
        internal static bool IsRegularSeason(this Competition competition) => competition.Id == DbConstants.Competitions.MlbRegularSeason.Id ||
                                                                              competition.Id.Iid == DbConstants.Competitions.MlbRegularSeason.Id.Iid ||
                                                                              competition.Name == DbConstants.Competitions.MlbRegularSeason.Name;

        internal static bool IsSpringTraining(this Competition competition) => competition.Name == "Spring Training";

        internal static bool IsWildCardPlayoff(this Competition competition) => competition.Name == "Wild Card Playoff";

        internal static bool IsDivisionSeries(this Competition competition) => competition.Name == "Division Series";

        internal static bool IsLeagueChampionshipSeries(this Competition competition) => competition.Name == "League Championship Series";

        internal static bool IsSuperRegionals(this Competition competition) => competition.Name == "Super Regionals";

        internal static bool IsWorldSeries(this Competition competition) => competition.Name == "World Series";

        /// <summary>
        /// True for an event that implements IPickOffEvent while its own AtBatEventType is
        /// something other than PickOffAttempt.
        /// </summary>
        public static bool IsImplicitPickOffAttemptHolder(this IAtBatEvent abEvent) => abEvent is IPickOffEvent && abEvent.AtBatEventType != AtBatEventType.PickOffAttempt;

        public static bool IsPickOffAttempt(this PickoffType value)
        {
            switch (value)
            {
                case PickoffType.Pk:
                case PickoffType.Pkcse:
                case PickoffType.Ili:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true for six run types and false for every other value.
        /// </summary>
        internal static bool CheckShouldAssignUniqueEventNum(this RunType runType)
        {
            switch (runType)
            {
                case RunType.StolenBase:
                case RunType.PickOffAttempt:
                case RunType.Pickoff:
                case RunType.Balk:
                case RunType.AdvanceAnyWay:
                case RunType.WildPitch:
                    return true;

                default: return false;
            }
        }

        /// <summary>
        /// Picks the at-bat from which stored events should be updated when atBat changes. A replay
        /// preceded only by pitching changes is handled first. Otherwise earlier at-bats are
        /// scanned newest first for the latest one holding Play or Act ids, and the game's first
        /// at-bat is the fallback.
        /// </summary>
        public static AtBat GetStartAtBatToUpdate(this AtBat atBat)
        {
            if (atBat == null) throw new ArgumentNullException(nameof(atBat));

            // This branch runs only when replays are not separate events. If the first replay here
            // has nothing but pitching changes before it, the start moves back to the nearest
            // earlier at-bat with any database-id event, or stays on atBat. All is true on an
            // empty sequence, so a replay that opens the at-bat also counts.
            if (!Replay.IsSeparateEvent)
            {
                var replay = atBat.Events.OfType<Replay>().FirstOrDefault();

                if (replay != null && replay.PreviousEventsInAtBat.All(e => e.AtBatEventType == AtBatEventType.PitchingChange))
                {
                    var prevAtBat = atBat.PreviousAtBatsInGameReversed
                        .FirstOrDefault(ab => ab.Events.OfType<IDatabaseIdEvent>().Any());

                    return prevAtBat ?? atBat;
                }
            }

            foreach (var ab in atBat.PreviousAtBatsInGameReversed)
            {
                // Tracks the highest Play and Act event numbers among this at-bat's stored ids,
                // where zero means none was seen. Other id types are ignored.
                var lastSEvtNum = 0;
                var lastActEvtNum = 0;

                foreach (var id in ab.DatabaseEventIds)
                {
                    switch (id.EventType)
                    {
                        case DatabaseEventType.Play:
                            if (lastSEvtNum < id.EventNum)
                            {
                                lastSEvtNum = id.EventNum;
                            }
                            break;

                        case DatabaseEventType.Act:
                            if (lastActEvtNum < id.EventNum)
                            {
                                lastActEvtNum = id.EventNum;
                            }
                            break;
                    }
                }

                // With neither kind present, the scan keeps walking back. If the at-bat has only
                // Act ids, or an Act number above the last Play number, the update starts with the
                // following at-bat; otherwise it starts here. Example: Play 12 with Act 15 returns
                // NextAtBatInGame, while Play 15 with Act 12 returns ab.
                if (lastSEvtNum == 0)
                {
                    if (lastActEvtNum == 0)
                    {
                        continue;
                    }
                    else
                    {
                        return ab.NextAtBatInGame;
                    }
                }
                else
                {
                    if (lastSEvtNum < lastActEvtNum)
                    {
                        return ab.NextAtBatInGame;
                    }
                    else
                    {
                        return ab;
                    }
                }
            }

            // No earlier at-bat holds Play or Act ids, so the update starts at the beginning of
            // the game.
            return atBat.InningHalf.Inning.Game.FirstAtBat;
        }
		
        /// <summary>
        /// Compares six pairs of team totals first, then the per-inning scores. If a section of
        /// other is null, such as Runs, its ?. yields null, which is unequal to a plain count and
        /// makes the method return false.
        /// </summary>
        public static bool EqualsLineScore(this Game game, LineScore other)
        {
            if (other == null)
            {
                return false;
            }

            if ((game.AwayTeam.RunsCount != other.Runs?.Away ||
                 game.HomeTeam.RunsCount != other.Runs?.Home) ||
                (game.AwayTeam.HomeRunsCount != other.HomeRuns?.Away ||
                 game.HomeTeam.HomeRunsCount != other.HomeRuns?.Home) ||
                (game.AwayTeam.HitsCount != other.Hits?.Away ||
                 game.HomeTeam.HitsCount != other.Hits?.Home) ||
                (game.AwayTeam.StolenBasesCount != other.StolenBases?.Away ||
                 game.HomeTeam.StolenBasesCount != other.StolenBases?.Home) ||
                (game.AwayTeam.ErrorsCount != other.Errors?.Away ||
                 game.HomeTeam.ErrorsCount != other.Errors?.Home) ||
                (game.AwayTeam.StrikeoutsCount != other.Strikeouts?.Away ||
                 game.HomeTeam.StrikeoutsCount != other.Strikeouts?.Home))
            {
                return false;
            }

            // The last non-empty inning's DisplayIndex must equal the number of line-score
            // innings, so trailing empty innings in the game are ignored. Entry i of the line
            // score is then checked against game[i + 1], treating the indexer as one-based.
            // Example: three played innings require other.Innings.Count == 3 and compare game[1]
            // through game[3].
            var lastInning = game.Innings.LastOrDefault(i => !i.IsEmpty);

            // When the game has no played innings, only a missing or empty inning list counts as
            // equal.
            if (lastInning == null)
            {
                return other.Innings == null || other.Innings.IsEmpty();
            }

            return other.Innings != null &&
                   lastInning.DisplayIndex == other.Innings.Count &&
                   Enumerable.Range(0, other.Innings.Count)
                             .All(i => game[i + 1].Top.Score == other.Innings[i]?.Away &&
                                       game[i + 1].Bottom.Score == other.Innings[i]?.Home);
        }

        /// <summary>
        /// Both supported entity types supply the same six values, tagged with the caller's
        /// eventType. Any other IApiEntity throws NotSupportedException.
        /// </summary>
        public static DatabaseIdEventInfo ToDatabaseIdEvent(this IApiEntity @this, DatabaseEventType eventType)
        {
            switch (@this)
            {
                case BatballEventEntity evt:
                    return new DatabaseIdEventInfo(evt.Id, evt.Iid, evt.EventNumInGame, evt.EventId, evt.EventIid, eventType);
                
                case PracticeEventEntity evt:
                    return new DatabaseIdEventInfo(evt.Id, evt.Iid, evt.EventNumInGame, evt.EventId, evt.EventIid, eventType);

                default:
                    throw new NotSupportedException<Type>(@this.GetType());
            }
        }

        /// <summary>
        /// Gameday maps to the MLB source and the other four known values map by name. Any
        /// unmatched value becomes Unknown instead of throwing.
        /// </summary>
        public static ExternalSourceType ToApiExternalSourceType(this Model.Games.ExternalSourceType type)
        {
            switch (type)
            {
                case Model.Games.ExternalSourceType.Gameday: return ExternalSourceType.MLB;
                case Model.Games.ExternalSourceType.WES: return ExternalSourceType.WES;
                case Model.Games.ExternalSourceType.GameChanger: return ExternalSourceType.GameChanger;
                case Model.Games.ExternalSourceType.Stats360: return ExternalSourceType.Stats360;
                case Model.Games.ExternalSourceType.FullCount: return ExternalSourceType.FullCount;
                default: return ExternalSourceType.Unknown;
            }
        }
    }
}
