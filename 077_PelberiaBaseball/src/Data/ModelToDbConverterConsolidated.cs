/*
 * Converts in-game model objects (games, teams, leagues, lineup players, at-bats and their events)
 * into database reference records and event entities. CreateGameRef builds a game summary with
 * nested team, division, conference, league, competition and season refs, and those ref helpers
 * return null for null input. CreateBaseballEventEntities scans the at-bats before the starting
 * one to rebuild the running counters (event number, pitches, pickoffs, legacy index). It then
 * hands the at-bats in range, with those counters passed by ref, to a builder that converts each
 * event. That builder marks the last real event of each at-bat, may add an initial plate
 * appearance entity, and back-fills legacy event numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using Humanizer.Localisation;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using GamePlayer = Pelberia.Baseball.Model.Games.GamePlayer;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using PitchResult = Pelberia.Baseball.Model.Games.PitchResult;

namespace Pelberia.Baseball.Data
{
    public static partial class ModelToDbConverterConsolidated
    {

        private static readonly RunnerConfiguration EmptyRunnerConfiguration = new RunnerConfiguration();

        #region Pickoffs
        /// <summary>
        /// Pickoff types for a runner who starts on first: picked off at first, or caught stealing
        /// at second, third or home.
        /// </summary>
        private static readonly PickoffType[] _allPickOffs1B = new[]
            {PickoffType.PickedOff1B, PickoffType.CaughtStealing2B, PickoffType.CaughtStealing3B, PickoffType.CaughtStealingHome};

        /// <summary>
        /// Same grouping for a runner who starts on second: picked off at second, or caught
        /// stealing at third or home.
        /// </summary>
        private static readonly PickoffType[] _allPickOffs2B = new[]
            {PickoffType.PickedOff2B, PickoffType.CaughtStealing3B, PickoffType.CaughtStealingHome};

        /// <summary>
        /// The generic pickoff-out type plus the pickoff out at each base.
        /// </summary>
        private static readonly PickoffType[] _pickOff = new[]
            {PickoffType.PickedOff, PickoffType.PickedOff1B, PickoffType.PickedOff2B, PickoffType.PickedOff3B};

        /// <summary>
        /// Every attempted-pickoff variant, including the caught-stealing attempts and the
        /// passed-ball forms.
        /// </summary>
        private static readonly PickoffType[] _pickOffAttempt = new[]
        {
            PickoffType.AttemptedPickoff1B, PickoffType.AttemptedPickoff2B, PickoffType.AttemptedPickoff3B, PickoffType.AttemptedPickoffCS2B, PickoffType.AttemptedPickoffCS2BLH, PickoffType.AttemptedPickoffCS3B, PickoffType.AttemptedPickoffCS3BLH, PickoffType.AttemptedPickoffCS3BPassedBall, PickoffType.AttemptedPickoffCSHome, PickoffType.AttemptedPickoffCSHomePassedBall
        };

        #endregion

        /// <summary>
        /// At-bat results in which the batter reaches base: hits, errors, walks and hit-by-pitch.
        /// </summary>
        private static readonly AtBatResult[] Advances =
            {AtBatResult.Hit, AtBatResult.ReachedOnError, AtBatResult.WalkIntentional, AtBatResult.HitByPitch, AtBatResult.StrikeOutReachedOnError, AtBatResult.WalkAutomatic};

        /// <summary>
        /// Pitch results that count as balls, including intentional, pitchout, automatic and
        /// unknown balls.
        /// </summary>
        private static readonly PitchResult[] Balls =
            {PitchResult.Ball, PitchResult.BallIntentional, PitchResult.BallPitchout, PitchResult.BallAutomatic, PitchResult.UnknownBall};

        /// <summary>
        /// StrikeUnknownType also appears in SwingingStrikes, so an unknown strike falls into both
        /// the taken and the swinging group.
        /// </summary>
        private static readonly PitchResult[] StrikesTaken =
            {PitchResult.StrikeCalled, PitchResult.StrikeUnknownType};

        private static readonly PitchResult[] SwingingStrikes =
            {PitchResult.StrikeSwinging, PitchResult.StrikeUnknownType};

        /// <summary>
        /// Fouls include foul bunts; Bips lists the three in-play outcomes: out, no out and run
        /// scored.
        /// </summary>
        private static readonly PitchResult[] Fouls = {PitchResult.StrikeFoul, PitchResult.FoulBunt};
        private static readonly PitchResult[] Bips = {PitchResult.InPlayOut, PitchResult.InPlayNoOut, PitchResult.InPlayRunScored};

        /// <summary>
        /// Static readonly with no initializer, so these zone arrays can be assigned only by a
        /// static initializer or static constructor of this class.
        /// </summary>
        private static readonly int[] InZone;
        private static readonly int[] OneBallOffZone;
        private static readonly int[] OutOfZone;

        private static readonly TimeZonesProvider _timeZoneProvider = new TimeZonesProvider();

        #region Games

        /// <summary>
        /// Returns null for a null game; any other game must have non-null team wrappers, season
        /// and labels, because these are dereferenced directly.
        /// </summary>
        public static GameRef CreateGameRef(Game game)
        {
            if (game == null)
                return null;

            // GameTimeZone is always "UTC", and InningsNumber falls back to 1 when the game has no
            // last inning. Season and GameNumber are integer casts of the season id and the
            // DoubleHeader value.
            return new GameRef
            {
                Id = game.Id.Id,
                Iid = game.Id.Iid,
                Season = (int) game.Season.Id,
                GameTimeZone = "UTC",
                GameNumber = (int) game.DoubleHeader,
                InningsNumber = game.LastInning?.DisplayIndex ?? 1,
                AwayTeam = CreateTeamRef(game.AwayTeam.Team),
                HomeTeam = CreateTeamRef(game.HomeTeam.Team),
                Date = ModelToDbRefConverter.ConvertDate(game.Date),
                GameType = GetGameType(game.Competition),
                GameLevel = GetGameLevel(game.Season.League),
                League = CreateLeagueRef(game.Season.League),
                Competition = CreateCompetitionRef(game.Competition),
                SeasonRef = CreateSeasonRef(game.Season),
                Phase = game.LogPhase,
                OpsPhase = game.OpsPhase,
                Status = ModelToDbConverter.Convert(game.LogStatus),
                Labels = game.Labels.Select(ModelToDbConverter.CreateTrainingWorkoutLabel).ToList()
            };
        }

        /// <summary>
        /// Public entry point. It converts startAtBat through endAtBat inclusive, or through the
        /// end of the game when endAtBat is null, into entities keyed by the source event or at-bat
        /// object.
        /// </summary>
        public static IReadOnlyDictionary<object, BaseballEventEntity[]> CreateBaseballEventEntities(AtBat startAtBat, AtBat endAtBat)
            => CreateEventEntities(startAtBat, endAtBat, CreateBaseballEventEntities);

        /// <summary>
        /// Rebuilds the game-wide counters from the at-bats before startAtBat, collects the at-bats
        /// in range and lets the callback convert them. The counters are passed by ref, so the
        /// callback's changes stay local to this call.
        /// </summary>
        private static IReadOnlyDictionary<object, TEventEntity[]> CreateEventEntities<TEventEntity>(AtBat startAtBat, AtBat endAtBat, CreateEventEntitiesDelegate<TEventEntity> callback)
        {
            if (startAtBat == null)
            {
                throw new ArgumentNullException(nameof(startAtBat));
            }

            AtBat previousAtBatInGame = null;
            int eventNum = 0;
            int pitchNumberInGame = 0;
            int pickOffNumberInGame = 0;

            // Each earlier at-bat adds one event number for itself plus one per Runner database
            // id. For example, an at-bat with two runner ids adds 3. Pitches are summed, and
            // pickoff events are counted by type.
            foreach (var prevAtBatInGame in startAtBat.PreviousAtBatsInGame)
            {
                // After the loop this holds the last at-bat the enumeration yielded, which
                // supplies the legacy index.
                previousAtBatInGame = prevAtBatInGame;
                eventNum++;
                eventNum += prevAtBatInGame.DatabaseEventIds.Count(dbId => dbId.EventType == DatabaseEventType.Runner);
                pitchNumberInGame += prevAtBatInGame.Pitches.Count;
                pickOffNumberInGame += prevAtBatInGame.Events.Count(atBatEvent => atBatEvent is IPickOffEvent);
            }

            // The legacy index stays 0 when startAtBat is the first at-bat in the game. Otherwise
            // it resumes from the highest event number the previous at-bat used.
            int legacyEntityIndex = 0;
            if (previousAtBatInGame != null)
            {
                legacyEntityIndex = CalculateLastUsedEventNum(previousAtBatInGame);
            }

            // startAtBat is always included. TakeWhile stops at the first following at-bat that
            // compares greater than endAtBat, so an at-bat equal to endAtBat is kept.
            var atBatsInRange = new List<AtBat>() { startAtBat };
            if (endAtBat == null)
            {
                atBatsInRange.AddRange(startAtBat.NextAtBatsInGame);
            }
            else
            {
                atBatsInRange.AddRange(startAtBat.NextAtBatsInGame.TakeWhile(ab => ab.CompareTo(endAtBat) <= 0));
            }

            return callback(atBatsInRange, ref eventNum, ref legacyEntityIndex, ref pitchNumberInGame, ref pickOffNumberInGame);
        }

        /// <summary>
        /// Returns the larger of the at-bat's own EventNum and every EventNum in its database ids.
        /// Where is lazy and reads the updated local each time. For example, EventNum 12 with ids
        /// 14 and 13 keeps 14, since 13 no longer passes the filter.
        /// </summary>
        private static int CalculateLastUsedEventNum(AtBat prevAtBatInGame)
        {
            int eventNum = prevAtBatInGame.EventNum;

            foreach (var dbId in prevAtBatInGame.DatabaseEventIds.Where(ev => ev.EventNum > eventNum))
            {
                eventNum = dbId.EventNum;
            }

            return eventNum;
        }

        /// <summary>
        /// A null team gives null. The conference is taken through the division, so a team without
        /// a division gets null for both refs. LegacyName comes from ShortName.
        /// </summary>
        private static TeamRef CreateTeamRef(Team team) =>
            team == null
                ? null
                : new TeamRef
                {
                    Id = team.Id.Id,
                    Iid = team.Id.Iid,
                    LegacyName = team.ShortName,
                    Division = CreateDivisionRef(team.Division),
                    Conference = CreateConferenceRef(team.Division?.Conference),
                    Name = team.FullName,
                    NameAbbr = team.Abbreviation
                };

        /// <summary>
        /// Division, conference, league, competition and season refs below follow one pattern: null
        /// in, null out, otherwise id pair plus name fields.
        /// </summary>
        private static DivisionRef CreateDivisionRef(Division division) =>
            division == null
                ? null
                : new DivisionRef
                {
                    Id = division.Id.Id,
                    Iid = division.Id.Iid,
                    Name = division.Name,
                    NameAbbrev = division.Abbreviation
                };

        private static ConferenceRef CreateConferenceRef(Conference conference) =>
            conference == null
                ? null
                : new ConferenceRef
                {
                    Id = conference.Id.Id,
                    Iid = conference.Id.Iid,
                    Name = conference.Name,
                    NameAbbrev = conference.Abbreviation
                };

        /// <summary>
        /// Checks run in this order and the first match wins. A null competition, or one that
        /// matches no check, gives the enum's default value. World Series competitions map to
        /// PostSeasonRoundRobin.
        /// </summary>
        internal static GameType GetGameType(Competition competition)
        {
            if (competition == null)
            {
                return default;
            }

            if (competition.IsRegularSeason())
            {
                return GameType.RegularSeason;
            }

            if (competition.IsSpringTraining())
            {
                return GameType.PreSeason;
            }

            if (competition.IsWildCardPlayoff())
            {
                return GameType.PostSeasonWildCard;
            }

            if (competition.IsDivisionSeries())
            {
                return GameType.PostSeasonDivisionSeries;
            }

            if (competition.IsLeagueChampionshipSeries())
            {
                return GameType.PostSeasonLeague;
            }

            if (competition.IsSuperRegionals())
            {
                return GameType.PostSeasonSuperRegionals;
            }

            if (competition.IsWorldSeries())
            {
                return GameType.PostSeasonRoundRobin;
            }

            return default;
        }

        /// <summary>
        /// Checks run in order, first match wins. A null league or an unmatched league gives the
        /// default level. Minor leagues map to GameLevel.ABB and IsNPB maps to GameLevel.NBP, as
        /// written.
        /// </summary>
        internal static GameLevel GetGameLevel(League league)
        {
            if (league == null)
            {
                return default;
            }

            if (league.IsMLB())
            {
                return GameLevel.MLB;
            }

            if (league.IsMiLB())
            {
                return GameLevel.ABB;
            }

            if (league.IsCollege())
            {
                return GameLevel.College;
            }

            if (league.IsNPB())
            {
                return GameLevel.NBP;
            }

            if (league.IsKBO())
            {
                return GameLevel.KBO;
            }

            return default;
        }

        private static LeagueRef CreateLeagueRef(League league) =>
            league == null
                ? null
                : new LeagueRef
                {
                    Id = league.Id.Id,
                    Iid = league.Id.Iid,
                    Name = league.Name,
                    NameAbbrev = league.Abbreviation
                };

        private static CompetitionRef CreateCompetitionRef(Competition competition) =>
            competition == null
                ? null
                : new CompetitionRef
                {
                    Id = competition.Id.Id,
                    Iid = competition.Id.Iid,
                    Name = competition.Name
                };

        private static BasicMonikerRef CreateSeasonRef(Season season) =>
            season == null
                ? null
                : new BasicMonikerRef
                {
                    Id = season.Id.Id,
                    Iid = season.Id.Iid,
                    Name = season.Name
                };

        /// <summary>
        /// Unlike the player overload, a null shift returns null instead of throwing. Otherwise it
        /// forwards the shift's player, position and batting order.
        /// </summary>
        private static LineupEntry AggregatePlayer(IReadOnlyGamePlayerShift playerShift)
        {
            if (playerShift == null)
            {
                return null;
            }

            return AggregatePlayer(playerShift.GamePlayer, playerShift.Position, playerShift.BatOrder);
        }

        /// <summary>
        /// Pinch runner, pinch hitter and substitute map to Position.Unknown. Their role is carried
        /// by PositionAttribute instead. A missing batOrder is stored as 0.
        /// </summary>
        private static LineupEntry AggregatePlayer(IReadOnlyGamePlayer gamePlayer, FieldPosition position, int? batOrder = null)
        {
            // A null player throws here, while the Player behind a non-null gamePlayer is
            // dereferenced directly.
            if (gamePlayer == null)
            {
                throw new ArgumentNullException(nameof(gamePlayer));
            }

            // Position and PositionAttribute both derive from the same FieldPosition. PinchHitter
            // gives Unknown with the PinchHitter attribute, and Catcher gives Catcher with
            // FieldingPosition.
            return new LineupEntry
            {
                Id = gamePlayer.Player.Id.Id,
                Iid = gamePlayer.Player.Id.Iid,
                NameFirst = gamePlayer.Player.FirstName,
                NameLast = gamePlayer.Player.LastName,
                Name = gamePlayer.Player.FullName,
                Position = AggregatePosition(position),
                PositionAttribute = GetPositionAttribute(position),
                GamePlayerRef = ModelToDbConverter.CreateDocumentRef(gamePlayer.Id),
                Bats = ModelToDbConverter.Convert(gamePlayer.Player.BatHand),
                Throws = ModelToDbConverter.Convert(gamePlayer.Player.PitchHand),
                JerseyNumber = gamePlayer.Number,
                BattingOrder = batOrder ?? 0,
                PositionRef = ModelToDbConverter.CreatePositionRef(position)
            };
        }

        /// <summary>
        /// Extension mapping of field positions onto stored positions. RemovedFromLineup becomes
        /// Position.REMOVED, Extra becomes ExtraHitter, and any value not listed falls to Unknown.
        /// </summary>
        public static Position AggregatePosition(this FieldPosition position)
        {
            switch (position)
            {
                case FieldPosition.Pitcher:
                    return Position.Pitcher;

                case FieldPosition.Catcher:
                    return Position.Catcher;

                case FieldPosition.First:
                    return Position.FirstBase;

                case FieldPosition.Second:
                    return Position.SecondBase;

                case FieldPosition.Third:
                    return Position.ThirdBase;

                case FieldPosition.Short:
                    return Position.ShortStop;

                case FieldPosition.Left:
                    return Position.LeftField;

                case FieldPosition.Center:
                    return Position.CenterField;

                case FieldPosition.Right:
                    return Position.RightField;

                case FieldPosition.DesignatedHitter:
                    return Position.DesignatedHitter;

                case FieldPosition.RemovedFromLineup:
                    return Position.REMOVED;

                case FieldPosition.Extra:
                    return Position.ExtraHitter;

                default:
                    return Position.Unknown;
            }
        }

        /// <summary>
        /// Only pinch runner, pinch hitter and substitute get a special attribute. Every other
        /// position, including ones AggregatePosition maps to Unknown, reports FieldingPosition.
        /// </summary>
        public static PositionAttribute GetPositionAttribute(this FieldPosition position)
        {
            switch (position)
            {
                case FieldPosition.PinchRunner:
                    return PositionAttribute.PinchRunner;

                case FieldPosition.PinchHitter:
                    return PositionAttribute.PinchHitter;

                case FieldPosition.Substitute:
                    return PositionAttribute.Substitute;

                default:
                    return PositionAttribute.FieldingPosition;
            }
        }
        #endregion


        #region Events

        /// <summary>
        /// The order of checks matters. Any event carrying a database id rules the entity out, even
        /// when a lineup change is present. Otherwise a lineup change forces it. Otherwise it is
        /// added for every at-bat except the last of its inning half.
        /// </summary>
        private static bool ShouldAddInitialPlateAppearance(AtBat ab)
        {
            if (ab.Events.OfType<IDatabaseIdEvent>().Any())
            {
                return false;
            }

            if (ab.Events.OfType<CompositeLineupChange>().Any())
            {
                return true;
            }

            return ab != ab.InningHalf.LastAtBat;
        }

        /// <summary>
        /// Scans the at-bat's entities from the end for the latest event type allowed to end an
        /// at-bat and flags it. If none qualifies, nothing in the at-bat is flagged.
        /// </summary>
        private static void AggregateLastEventInAtBat(AtBat atBat, IEnumerable<BaseballEventEntity> atBatEventEntities)
        {
            var lastRealEvent = atBatEventEntities.Reverse().FirstOrDefault(e => e.EventType.CanBeLastDbEventInAtBat());

            if (lastRealEvent == null)
                return;

            lastRealEvent.LastEventInAtbat = true;

            // Pickoffs with attempt data may need a second entity flagged: an earlier attempt at
            // the same base, or the pitch tied to a catcher's pickoff.
            if (lastRealEvent.EventType == EventType.Pickoff && lastRealEvent.PickoffAttempt != null)
            {
                // Multiple Pickoff Plays at The Same Base
                BaseballEventEntity implicitPickOffAttemptBeforePickOffOutOrError = null;
                // When the last pickoff is an out or error rather than an attempt, the entity
                // directly before it is checked. If that one is a pickoff attempt, both are
                // flagged as last.
                if (!lastRealEvent.PickoffAttempt.Event.IsPickOffAttempt())
                {
                    // Reversed, SkipWhile drops entities until lastRealEvent, and Skip(1) drops
                    // lastRealEvent itself. What remains starts with the entity that came just
                    // before it in original order.
                    implicitPickOffAttemptBeforePickOffOutOrError = atBatEventEntities
                            .Reverse()
                            .SkipWhile(e => e != lastRealEvent)
                            .Skip(1)
                            .FirstOrDefault(e => e != lastRealEvent);

                    if (implicitPickOffAttemptBeforePickOffOutOrError != null && implicitPickOffAttemptBeforePickOffOutOrError.EventType == EventType.Pickoff && implicitPickOffAttemptBeforePickOffOutOrError.PickoffAttempt != null && implicitPickOffAttemptBeforePickOffOutOrError.PickoffAttempt.Event.IsPickOffAttempt())
                    {
                        implicitPickOffAttemptBeforePickOffOutOrError.LastEventInAtbat = true;
                    }
                    else
                    {
                        // Cleared when the preceding entity is not an attempt, so the pitch search
                        // below anchors on lastRealEvent instead.
                        implicitPickOffAttemptBeforePickOffOutOrError = null;
                    }
                }

                // there is one pitch event attached to a pickoff event
                // need to mark it as the last event event
                if (lastRealEvent.PickoffAttempt.IsCatcher && atBat == atBat.InningHalf.LastAtBat)
                {
                    // Takes the entity just before the anchor, which is the earlier attempt if one
                    // was flagged and otherwise the last real event. It is flagged only when that
                    // entity is a Pitch. This runs only for catcher pickoffs in the last at-bat of
                    // the inning half.
                    BaseballEventEntity pitch = atBatEventEntities.Reverse()
                        .SkipWhile(e => e != (implicitPickOffAttemptBeforePickOffOutOrError ?? lastRealEvent))
                        .Skip(1).FirstOrDefault();

                    if (pitch != null && pitch.EventType == EventType.Pitch)
                    {
                        pitch.LastEventInAtbat = true;
                    }
                }
            }
        }

        /// <summary>
        /// Processes at-bats in order. lastBip carries across at-bats, while lastPitch and the
        /// per-at-bat pitch count reset for each one. The event number, legacy index, pitch and
        /// pickoff counters advance through the whole range.
        /// </summary>
        private static IReadOnlyDictionary<object, BaseballEventEntity[]> CreateBaseballEventEntities(IEnumerable<AtBat> atBats, ref int eventNum, ref int legacyEntityIndex, ref int pitchNumberInGame, ref int pickOffNumberInGame)
        {
            var result = new Dictionary<object, BaseballEventEntity[]>();
            BaseballEventEntity lastBip = null;

            foreach (var atBat in atBats)
            {
                var atBatEventEntities = new List<BaseballEventEntity>();

                Pitch lastPitch = null;
                int pitchesNumberInAtBat = 0;
                
                // The legacy index gains one per at-bat, and the value before lineup changes are
                // added is kept as the starting number for this at-bat's events.
                legacyEntityIndex++;
                int legacyEntityEventNumInGameToStartWith = legacyEntityIndex;

                // Then it advances by the counted lineup changes, so later at-bats start past the
                // numbers reserved for them.
                legacyEntityIndex += CountLineupChanges(atBat.Events.OfType<CompositeLineupChange>().SelectMany(e => e.LineupChanges).ToArray());

                // Lineup change events are converted only when Replay.IsSeparateEvent is set.
                // Otherwise they are counted above but produce no entities.
                foreach (var atBatEvent in atBat.Events.Where(e => e.AtBatEventType != AtBatEventType.LineupChange || Replay.IsSeparateEvent))
                {
                    // The counters go in by ref, so the per-event conversion can advance them, and
                    // those changes carry into the next event.
                    var baseballEventEntities = CreateBaseballEventEntities(atBatEvent, legacyEntityIndex, 
                                                                            ref lastPitch, 
                                                                            ref lastBip, 
                                                                            ref eventNum, 
                                                                            ref legacyEntityEventNumInGameToStartWith, 
                                                                            ref pitchNumberInGame, 
                                                                            ref pickOffNumberInGame, 
                                                                            ref pitchesNumberInAtBat);

                    // Keyed by the event object; Dictionary.Add throws if the same event appears
                    // twice.
                    result.Add(atBatEvent, baseballEventEntities);
                    atBatEventEntities.AddRange(baseballEventEntities);
                }

                // Last-event marking runs before any initial plate appearance entity is appended,
                // so that entity is never flagged here.
                AggregateLastEventInAtBat(atBat, atBatEventEntities);

                var addInitialPlateAppearance = ShouldAddInitialPlateAppearance(atBat);

                int atBatEventNum;
                if (addInitialPlateAppearance)
                {
                    // The initial plate appearance is keyed by the at-bat itself and advances
                    // eventNum through ref. The new eventNum then becomes the at-bat's event
                    // number.
                    var initialPlateAppearanceEvents = new[] {AggregateInitialPlateAppearance(atBat, legacyEntityIndex, ref eventNum)};
                    result.Add(atBat, initialPlateAppearanceEvents);

                    atBatEventEntities.AddRange(initialPlateAppearanceEvents);
                    atBatEventNum = eventNum;
                }
                else if (atBatEventEntities.IsEmpty())
                {
                    // An at-bat with no entities is skipped, so its EventNum and legacy numbers
                    // are left unchanged. It is removed from the model only when it has no events
                    // at all.
                    if (atBat.Events.IsEmpty)
                        atBat.Remove();
                    continue;
                }
                else
                {
                    // An at-bat with entities but no initial plate appearance takes the next event
                    // number itself.
                    eventNum++;
                    atBatEventNum = eventNum;
                }
                
                // Runner and RunLastOut entities copy their own EventNumInGame as the legacy
                // number. Every other entity keeps a legacy number already set, and gets the
                // at-bat's event number only while it is still 0.
                foreach (var atBatEventEntity in atBatEventEntities)
                {
                    switch (atBatEventEntity.EventType)
                    {
                        case EventType.Runner:
                        case EventType.RunLastOut:
                            atBatEventEntity.LegacyEntityEventNumInGame = atBatEventEntity.EventNumInGame;
                            break;
                        default:
                            if (atBatEventEntity.LegacyEntityEventNumInGame == 0)
                            {
                                atBatEventEntity.LegacyEntityEventNumInGame = atBatEventNum;
                            }
                            break;
                    }
                }

                // Stored on the model, so CalculateLastUsedEventNum can resume from it in a later
                // call.
                atBat.EventNum = atBatEventNum;
            }

            return result;
        }

        /// <summary>
        /// Counts one per pair, except a pair with a null second shift whose first shift's player
        /// appears as the second shift's player in another pair. For example, (A, null) and (B, A)
        /// count as 1, while (A, null) alone counts as 1 too.
        /// </summary>
        private static int CountLineupChanges(Tuple<IGamePlayerShift, IGamePlayerShift>[] lineupChanges)
        {
            var result = 0;

            foreach (var lineupChangesItem in lineupChanges)
            {
                if (lineupChangesItem.Item2 == null
                    && lineupChangesItem.Item1 != null
                    && lineupChanges.Any(ch => ch.Item2?.GamePlayer == lineupChangesItem.Item1?.GamePlayer))
                {
                    continue;
                }

                result++;
            }

            return result;
        }

        #endregion
    }
}
