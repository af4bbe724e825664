/*
 * Converts game-model at-bat and pitch events into consolidated BaseballEventEntity records for
 * storage. The event-level SetBaseballEntityFields first fills the fields shared by a whole at-bat
 * through the AtBat overload. It then adds the event's own number, identity, score, outs, count,
 * defense, players and annotations. The remaining helpers map model values to consolidated types:
 * counts, defensive lineups, video analysis, data source, pitch results and zone groups. Running
 * counters (eventNum, pitchNumberInGame) are passed by ref, so successive calls number events in
 * sequence.
 */
using System;
using System.Linq;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using Consolidated = LanvaLix.Baseball.Consolidated;
using Games = Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data
{
    public static partial class ModelToDbConverterConsolidated
    {
        /// <summary>
        /// Fills one entity from an at-bat event. entityIndex is stored minus one as
        /// LegacyEntityIndexInGame. eventNum is advanced through SetEventNumForEvent, so callers
        /// must pass the same counter for every event of a game.
        /// </summary>
        private static void SetBaseballEntityFields(IAtBatEvent atBatEvent, BaseballEventEntity newEntity, int entityIndex, ref int eventNum)
        {
            SetBaseballEntityFields(atBatEvent.AtBat, newEntity);
            // The copy of EventNumInGame back onto the model event further down runs after this
            // call, so the order of these steps matters.
            SetEventNumForEvent(atBatEvent, newEntity, ref eventNum);
            newEntity.Utc = atBatEvent.Utc;
            newEntity.SourceInfo = ModelToDbConverter.CreateSourceInfo(atBatEvent.SourceInfo);
            newEntity.ExternalIdMlbam = atBatEvent.ExternalIdMlbam;
            // The null-conditional keeps null when the model has no list; otherwise the entity
            // gets its own List built from the sequence.
            newEntity.PitchComAwayTeam = atBatEvent.PitchComAwayTeam?.ToList();
            newEntity.PitchComHomeTeam = atBatEvent.PitchComHomeTeam?.ToList();
            // Holder events skip identity and event-id assignment but still receive scores, outs,
            // players and annotations below.
            if (atBatEvent.AtBatEventType != AtBatEventType.Holder)
            {
                // When the event is an implicit pickoff-attempt holder, newEntity.PickoffAttempt
                // is dereferenced here, so it must already be populated; a holder whose attempt
                // ended in a pickoff keeps no database id.
                if (!(atBatEvent.IsImplicitPickOffAttemptHolder() && newEntity.PickoffAttempt.AttemptResult == PickoffAttemptResult.Pickoff))
                {
                    // The database id flows onto the entity, and the entity's game-wide event
                    // number flows back onto the model event, so both sides agree on numbering.
                    if (atBatEvent is IDatabaseIdEvent dbEvent)
                    {
                        newEntity.Id = (string)dbEvent.Id;
                        newEntity.Iid = dbEvent.Id.Iid;
                        dbEvent.EventNum = newEntity.EventNumInGame;
                    }
                }
                newEntity.EventId = atBatEvent.AtBat.Id.Id;
                newEntity.EventIid = atBatEvent.AtBat.Id.Iid;
            }

            newEntity.AwayTeamScore = atBatEvent.ScoreBefore.Away;
            newEntity.HomeTeamScore = atBatEvent.ScoreBefore.Home;
            // PickoffAttempt is read whenever EventType is Pickoff. A pickoff entity whose event
            // is a pickoff attempt records the outs before the play; every other event records the
            // outs after it.
            if (newEntity.EventType == EventType.Pickoff && newEntity.PickoffAttempt.Event.IsPickOffAttempt())
            {
                newEntity.Outs = atBatEvent.OutsCountBefore;
            }
            else
            {
                newEntity.Outs = atBatEvent.OutsCountAfter;
            }
            newEntity.PrevOuts = atBatEvent.OutsCountBefore;
            // Count holds the count before this event, while EventCount from the at-bat overload
            // holds the count after the at-bat's last pitch.
            newEntity.Count = AggregateCount(atBatEvent.CountBefore);

            // A null shift yields null here, which makes AggregateDefense fall back to looking the
            // player up in the lineup by position.
            var pitcher = atBatEvent.PitcherShift != null ? AggregatePlayer(atBatEvent.PitcherShift) : null;
            var catcher = atBatEvent.CatcherShift != null ? AggregatePlayer(atBatEvent.CatcherShift) : null;
            newEntity.Defense = AggregateDefense(atBatEvent.DefenseLineupBefore, atBatEvent as IPitchEvent, pitcher, catcher);

            newEntity.LegacyEntityIndexInGame = entityIndex - 1;
            newEntity.Batter = AggregatePlayer(atBatEvent.BatterShift);
            newEntity.Catcher = AggregatePlayer(atBatEvent.CatcherShift);
            // Flag is true for any flag reason other than None.
            newEntity.Flag = atBatEvent.Annotation.FlagReason != AtBatEventFlagReason.None;
            newEntity.FlagReason = atBatEvent.Annotation.FlagReason;
            newEntity.Notes = atBatEvent.Annotation.Notes;
            // Only pitch events supply holding-runner and automatic-creation data; for other
            // events these properties keep whatever value the entity already had.
            if (atBatEvent is IPitchEvent pitch)
            {
                newEntity.HoldingRunnerOn1B = ModelToDbConverter.GetHoldingRunner(pitch.HoldingRunnerOn1B);
                newEntity.IsAutomaticallyCreated = pitch.IsAutomaticallyCreated;
            }

            // Without video analysis the entity's VideoAnalysis is left as it was.
            if (atBatEvent.VideoAnalysis != null)
            {
                newEntity.VideoAnalysis = AggregateVideoAnalysis(atBatEvent.VideoAnalysis);
            }
        }

        /// <summary>
        /// Sets the fields common to every event of the at-bat: game, inning, teams, at-bat
        /// outcome, scores and plate-appearance numbering.
        /// </summary>
        private static void SetBaseballEntityFields(AtBat ab, BaseballEventEntity newEntity)
        {
            // With SetOwner true, Source.Company falls to the default branch of AggregateSource
            // and yields SYNLive. With it false, Source.Others yields SynergyReporter.
            newEntity.Datasource = AggregateSource(ModelToDbConverter.SetOwner ? Source.Company : Source.Others);
            newEntity.Game = CreateGameRef(ab.InningHalf.Inning.Game);
            newEntity.Inning = ab.InningHalf.Inning.DisplayIndex;
            newEntity.InningTop = ab.InningHalf.Kind == InningHalfKind.Top;
            newEntity.Owner = ModelToDbConverter.CreateOwnerRef(ab.InningHalf.Inning.Game.Owner);
            newEntity.Internal = ab.Internal;
            newEntity.LastUpdateSite = SynergySite.synworks;
            newEntity.Sport = ModelToDbConverter.CreateDocumentRef(ab.IsBaseball()
                        ? DbConstants.Sports.Baseball
                        : DbConstants.Sports.Softball);
            newEntity.EventName = ab.Result.ToString();
            // An at-bat with no pitches gets a freshly constructed Count. Otherwise it gets the
            // count after its last pitch.
            newEntity.EventCount = ab.Pitches.IsEmpty
                ? new LanvaLix.Baseball.Consolidated.Source.Count()
                : AggregateCount(ab.LastPitch.CountAfter);
            newEntity.EventOuts = ab.OutsCountAfter;
            newEntity.EventPrevOuts = ab.OutsCountBefore;
            newEntity.LegacyEntityEventOuts = ab.OutsCountInAtBat;
            newEntity.EventHomeTeamScore = ab.ScoreAfter.Home;
            newEntity.EventAwayTeamScore = ab.ScoreAfter.Away;
            newEntity.EventScore = ab.ScoresEarned > 0;
            newEntity.EventDescription = ab.Description;
            // Takes the defense team's start lineup and converts each entry with AggregatePlayer.
            newEntity.EventLineup = ab.GetStartLineup(ab.InningHalf.DefenseTeam.GameTeamType, true)
                .Select(AggregatePlayer)
                .ToList();
            newEntity.OffenseTeam = new MonikerRef
            {
                Id = (string)ab.InningHalf.OffenseTeam.Team.Id,
                Iid = ab.InningHalf.OffenseTeam.Team.Id.Iid,
                Name = ab.InningHalf.OffenseTeam.Team.Name,
                Abbr = ab.InningHalf.OffenseTeam.Team.Abbreviation,
            };
            newEntity.DefenseTeam = new MonikerRef
            {
                Id = (string)ab.InningHalf.DefenseTeam.Team.Id,
                Iid = ab.InningHalf.DefenseTeam.Team.Id.Iid,
                Name = ab.InningHalf.DefenseTeam.Team.Name,
                Abbr = ab.InningHalf.DefenseTeam.Team.Abbreviation,
            };
            newEntity.PlateAppearanceResult = ab.Result;
            // An unfinished at-bat is stored as NoPlateAppearanceResult rather than InProgress.
            if (newEntity.PlateAppearanceResult == PlateAppearanceResult.InProgress)
                newEntity.PlateAppearanceResult = PlateAppearanceResult.NoPlateAppearanceResult;
            newEntity.InningPlateAppearanceNumber = ab.CountInning;
            // Null PreviousAtBatsInGame makes the sum null, so the number falls back to 1; with
            // three earlier at-bats it becomes 4.
            newEntity.GamePlateAppearanceNumber = ab.PreviousAtBatsInGame?.Count() + 1 ?? 1;
            newEntity.Rbi = ab.RunsBattedIn;
            newEntity.ThirdStrike = ModelToDbConverter.GetThirdStrikeKind(ab);
            newEntity.HomeRun = ModelToDbConverter.GetHomeRunKind(ab);
            newEntity.InningHalfPlateAppearanceNumber = ab.DisplayIndex;
        }


        /// <summary>
        /// Copies the model's video-analysis values field by field. The model's EventId lands in
        /// VideoAnalysisEventId and IsEventConfidence lands in EventConfidence.
        /// </summary>
        private static LanvaLix.Baseball.Consolidated.Source.VideoAnalysisInfo AggregateVideoAnalysis(Games.VideoAnalysisInfo videoAnalysis)
        {
            return new LanvaLix.Baseball.Consolidated.Source.VideoAnalysisInfo()
            {
                ModelVersion = videoAnalysis.ModelVersion,
                VideoAnalysisEventId = videoAnalysis.EventId,
                IsWarmup = videoAnalysis.IsWarmup,
                EventConfidence = videoAnalysis.IsEventConfidence,
                EventTypeConfidence = videoAnalysis.EventTypeConfidence,
                PitcherSideConfidence = videoAnalysis.PitcherSideConfidence,
                BatterSideConfidence = videoAnalysis.BatterSideConfidence,
                PitchDeliveryConfidence = videoAnalysis.PitchDeliveryConfidence,
                ArmAngleConfidence = videoAnalysis.ArmAngleConfidence,
            };
        }

        private static LanvaLix.Baseball.Consolidated.Source.Count AggregateCount(IReadOnlyAtBatCount value) => new LanvaLix.Baseball.Consolidated.Source.Count
        {
            Balls = value.Balls,
            Strikes = value.Strikes
        };

        /// <summary>
        /// Builds the defensive alignment and lineup. A null pitchEvent casts 0 into the infield
        /// alignment. Explicit pitcher and catcher entries take precedence over the lineup. A null
        /// lineup makes every position lookup null before AggregatePlayer. If two entries share a
        /// position, the first one wins.
        /// </summary>
        private static LanvaLix.Baseball.Consolidated.Source.Defense AggregateDefense(IGameTeamLineup lineup, IPitchEvent pitchEvent, LineupEntry pitcher, LineupEntry catcher) => new LanvaLix.Baseball.Consolidated.Source.Defense
        {
            AlignmentInfield = (DefensiveAlignmentInfield)(pitchEvent?.DefensiveAlignmentInfield ?? 0),
            Lineup =
                new DefensiveLineup
                {
                    Catcher = catcher
                                  ?? AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.Catcher)),
                    Pitcher = pitcher
                                  ?? AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.Pitcher)),
                    FirstBase = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.FirstBase)),
                    SecondBase = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.SecondBase)),
                    ThirdBase = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.ThirdBase)),
                    CenterField = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.CenterField)),
                    LeftField = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.LeftField)),
                    RightField = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.RightField)),
                    ShortStop = AggregatePlayer(lineup?.FirstOrDefault(x => x.Position == FieldPosition.ShortStop))
                }
        };

        /// <summary>
        /// Parent maps to Manual and Others to SynergyReporter. Any other value, Company included,
        /// maps to SYNLive.
        /// </summary>
        private static LanvaLix.Baseball.Consolidated.Source.Datasource AggregateSource(Source source)
        {
            switch (source)
            {
                case Source.Parent:
                    return Datasource.Manual;
                case Source.Others:
                    return Datasource.SynergyReporter;
                default:
                    return Datasource.SYNLive;
            }
        }

        /// <summary>
        /// EventTypeIndex takes the counter's current value and the post-increment advances the
        /// caller's counter. For example, 5 gives the entity index 5 and leaves the counter at 6.
        /// </summary>
        private static BaseballEventEntity CreateGamePitchEvent(Games.Pitch pitch, ref int pitchNumberInGame)
        {
            var pitchEvent = new LanvaLix.Baseball.Consolidated.BaseballEventEntity()
            {
                Name = pitch.Result.ToString(),
                EventType = EventType.Pitch,
                EventTypeIndex = pitchNumberInGame++,
                PitchNumInPlateAppearance = pitch.DisplayIndex,
                Pitch = AggregatePitch<LanvaLix.Baseball.Consolidated.Source.Pitch>(pitch),
                RunType = LanvaLix.Baseball.RunType.None,
                PitchInfieldAlignment = pitch.InfieldAlignment,
                PitchOutfieldAlignment = pitch.OutfieldAlignment,
                PitchInfieldDepth = pitch.InfieldDepth,
                PitchOutfieldDepth = pitch.OutfieldDepth
            };
            // SavePitchResult is set only when AggregatePitch produced pitch data; otherwise it
            // keeps its initial value.
            if (pitchEvent.Pitch != null)
                pitchEvent.SavePitchResult = pitch.SavePitchResultForPhase3;
            return pitchEvent;
        }

        /// <summary>
        /// Checks the result groups in a fixed order, and the first group containing the result
        /// decides. A result in none of them becomes Undetermined.
        /// </summary>
        private static Consolidated.Source.PitchResult AggregatePitchResult(Games.PitchResult pitchResult)
        {
            if (Balls.Contains(pitchResult)) return Consolidated.Source.PitchResult.Ball;
            if (StrikesTaken.Contains(pitchResult)) return Consolidated.Source.PitchResult.StrikeTaken;
            if (SwingingStrikes.Contains(pitchResult)) return Consolidated.Source.PitchResult.SwingingStrike;
            if (Fouls.Contains(pitchResult)) return Consolidated.Source.PitchResult.Foul;
            if (Bips.Contains(pitchResult)) return Consolidated.Source.PitchResult.BallInPlay;
            return Consolidated.Source.PitchResult.Undetermined;
        }

        /// <summary>
        /// A supplied group other than None wins, cast by its underlying numeric value, so both
        /// enums must share values. Otherwise the zone number is classified in order as in-zone,
        /// one ball off, or out of zone, falling back to Undetermined.
        /// </summary>
        internal static Consolidated.Source.PitchZoneGroup AggregatePitchZoneGroup(int zone, Games.PitchZoneGroup? pitchPitchZoneGroup = null)
        {
            if (pitchPitchZoneGroup != null && pitchPitchZoneGroup != Games.PitchZoneGroup.None) return (Consolidated.Source.PitchZoneGroup)pitchPitchZoneGroup.Value;

            if (InZone.Contains(zone)) return Consolidated.Source.PitchZoneGroup.In_Zone;
            if (OneBallOffZone.Contains(zone)) return Consolidated.Source.PitchZoneGroup.One_Ball_Off_Zone;
            if (OutOfZone.Contains(zone)) return Consolidated.Source.PitchZoneGroup.Out_Of_Zone;
            return Consolidated.Source.PitchZoneGroup.Undetermined;
        }
    }
}
