/*
 * Converts one at-bat and its events into consolidated database event entities. The initial plate
 * appearance entity is built straight from the at-bat. Each other event is dispatched by type:
 * composite lineup changes take a separate path, and the rest become one or two bare entities that
 * a shared loop then fills with batter, pitcher, catcher, runner, touch, contact and video data.
 * Counters for event number, pitch number, pick-off number and index in the plate appearance are
 * passed by ref and advanced as entities are made, so callers must thread the same variables
 * through the events in game order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using Challenge = Pelberia.Baseball.Model.Games.Challenge;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;
using RunnerLocation = Pelberia.Baseball.Model.Games.RunnerLocation;

namespace Pelberia.Baseball.Data
{
    public static partial class ModelToDbConverterConsolidated
    {
        /// <summary>
        /// Builds the entity for the batter coming to the plate. eventNum is pre-incremented, so a
        /// caller holding 5 gets an entity numbered 6 and is left holding 6. The legacy index is
        /// shifted down by one, so 3 becomes 2.
        /// </summary>
        private static BaseballEventEntity AggregateInitialPlateAppearance(AtBat atBat, int legacyEntityIndex, ref int eventNum)
        {
            var initialPA = new BaseballEventEntity
            {
                Id = ReuseInitialPlateAppearanceId(atBat),
                Name = "Initial Plate Appearance",
                EventType = EventType.InitialPlateAppearanceMovements,
                EventNumInGame = ++eventNum,
                LegacyEntityIndexInGame = legacyEntityIndex - 1,
                EventId = atBat.Id.Id,
                EventIid = atBat.Id.Iid,
                Outs = atBat.OutsCountAfter,
                PrevOuts = atBat.OutsCountBefore,
                Contact = new Contact(),
                Runners = new Runners(),
                BatterInfo = new BatterInfo(),
                PitcherInfo = new PitcherInfo(),
                CatcherInfo = new CatcherInfo()
            };
            
            // Runs before the player and runner assignments below, so if it sets any of those
            // properties, the later assignments replace its values.
            SetBaseballEntityFields(atBat, initialPA);
            var pitcher = AggregatePlayer(atBat.PitcherShift);
            initialPA.Catcher = AggregatePlayer(atBat.StartCatcherShift);
            // The defense is taken from the lineup at the end of the at-bat, combined with the
            // pitcher and catcher resolved just above.
            initialPA.Defense = AggregateDefense(atBat.EndDefenseLineup, null, pitcher, initialPA.Catcher);
            initialPA.Batter = AggregatePlayer(atBat.BatterShift);
            initialPA.Runners.RunnerConfigurationStart = AggregateRunnerConfiguration(atBat.StartRunnersOnBase);
            initialPA.Runners.RunnerConfigurationEnd = AggregateRunnerConfiguration(atBat.EndRunnersOnBase);
            // The null-conditional means an at-bat with no earlier pitch event in the half-inning
            // passes null here.
            initialPA.Runners.PrevEventRunners = AggregateRunnerConfiguration(atBat.PreviousPitchEventInInningHalf?.EndRunnersOnBase);
            // The event runners are the same end-of-at-bat configuration as
            // RunnerConfigurationEnd.
            initialPA.Runners.EventRunners = AggregateRunnerConfiguration(atBat.EndRunnersOnBase);
            initialPA.Runners.EventOnDeck =  AggregateOnDeck(atBat.EndOffenseLineup, atBat.BatterShift);
            return initialPA;
        }

        /// <summary>
        /// Returns the id of the first stored database event typed InitialPlateAppearance,
        /// converted to string, or null when there is none, so a new plate appearance gets no id.
        /// </summary>
        private static string ReuseInitialPlateAppearanceId(AtBat atBat)
        {
            var id = atBat.DatabaseEventIds.FirstOrDefault(x => x.EventType == DatabaseEventType.InitialPlateAppearance)?.Id;
            return id.HasValue ? (string)id.Value : null;
        }

        /// <summary>
        /// Composite lineup changes go to their own conversion, which takes neither the legacy
        /// index, the previous event nor the pitch and pick-off counters. Every other event type
        /// goes to CreateBaseballEventEntity. Either result is copied into an array.
        /// </summary>
        private static BaseballEventEntity[] CreateBaseballEventEntities(IAtBatEvent atBatEvent, int legacyEntityIndex, ref Pitch lastPitch, ref BaseballEventEntity prevBaseballEvent, 
            ref int eventNum, ref int actionEntityIndex, ref int pitchNumberInGame, ref int pickOffNumberInGame, ref int atBatEventIndex)
        {
            var entities = new List<BaseballEventEntity>();
            if (atBatEvent.AtBatEventType == AtBatEventType.CompositeLineupChange)
                entities.AddRange(CreateBaseballEventEntitiesFromLineupChange((CompositeLineupChange)atBatEvent, ref lastPitch, ref eventNum, ref actionEntityIndex, ref atBatEventIndex));
            else
                entities.AddRange(CreateBaseballEventEntity(atBatEvent, legacyEntityIndex, ref lastPitch, ref prevBaseballEvent, ref eventNum, ref pitchNumberInGame, ref pickOffNumberInGame, ref atBatEventIndex));

            return entities.ToArray();
        }

        /// <summary>
        /// Works in two passes. The switch creates bare entities for the event type, and the loop
        /// then fills the fields they share. A pitch also updates lastPitch, so later pick-offs in
        /// the same at-bat can record its display index. Any type not listed and not a pick-off
        /// throws ArgumentException, including a composite lineup change passed here directly.
        /// </summary>
        private static IEnumerable<BaseballEventEntity> CreateBaseballEventEntity(IAtBatEvent atBatEvent, int legacyEntityIndex, ref Pitch lastPitch, ref BaseballEventEntity prevBaseballEvent,
            ref int eventNum, ref int pitchNumberInGame, ref int pickOffNumberInGame, ref int atBatEventIndex)
        {
            IEnumerable<BaseballEventEntity> entities = null;
            switch (atBatEvent.AtBatEventType)
            {
                case AtBatEventType.Pitch:
                    lastPitch = (Pitch)atBatEvent;
                    entities = new List<BaseballEventEntity> { CreateGamePitchEvent(lastPitch, ref pitchNumberInGame) };
                    break;
                case AtBatEventType.Balk:
                    entities = new List<BaseballEventEntity> { AggregateBalk() };
                    break;
                case AtBatEventType.Ball_4_Advance:
                    entities = new List<BaseballEventEntity> { AggregateRunnerLeftEarly() };
                    break;
                case AtBatEventType.Challenge:
                    entities = new List<BaseballEventEntity> { AggregateChallenge((Challenge)atBatEvent) };
                    break;
                case AtBatEventType.InterruptionOfPlay_Umpire:
                    entities = new List<BaseballEventEntity> { AggregateInterruptionOfPlay((InterruptionOfPlay)atBatEvent) };
                    break;
                case AtBatEventType.InterruptionOfPlay_Other:
                    entities = new List<BaseballEventEntity> { AggregateOther() };
                    break;
                case AtBatEventType.IntentionalWalk:
                    entities = new List<BaseballEventEntity> { AggregateIntentionalWalk() };
                    break;
                default:
                    // Pick-off family events yield one entity, or two when an attempt is implied
                    // before the result.
                    if (atBatEvent.AtBatEventType.IsPickOffEvent())
                    {
                        entities = CreatePickOffEvents((IPickOffEvent)atBatEvent, lastPitch, ref pickOffNumberInGame);
                    }
                    else
                    {
                        throw new ArgumentException($"Unsupported At Bat Event Type - {atBatEvent.AtBatEventType}.");
                    }
                    break;
            }
            
            foreach (var entity in entities)
            {
                SetBaseballEntityFields(atBatEvent, entity, legacyEntityIndex, ref eventNum);
                entity.BatterInfo = AggregateBatterInfo(atBatEvent);
                entity.PitcherInfo = AggregatePitcherInfo(atBatEvent);
                entity.CatcherInfo = AggregateCatcherInfo(atBatEvent as Pitch);
                // Post-increment: with the counter at 4, a two-entity pick-off gives 4 and 5
                // before runner aggregation, which also receives the counter by ref.
                entity.IndexInPlateAppearance = atBatEventIndex++;

                // Only the attempt entity of a PickOff or Pickoff1PreAttempt pair uses the
                // attempt-specific runner aggregation. Its score output is discarded and Score is
                // forced false. The result entity and all other events take the general path
                // below.
                if ((atBatEvent.AtBatEventType == AtBatEventType.PickOff ||
                     atBatEvent.AtBatEventType == AtBatEventType.Pickoff1PreAttempt) && entity.EventType == EventType.Pickoff && entity.PickoffAttempt?.AttemptResult == PickoffAttemptResult.Attempt)
                {
                    entity.Runners = AggregateAtBatEventRunnersForPOA(atBatEvent, out var score);
                    entity.Score = false;
                }
                else
                {
                    entity.Runners = AggregateAtBatEventRunners(atBatEvent, entity.PickoffAttempt, out var score, ref eventNum, ref atBatEventIndex);
                    entity.Score = score;
                }

                if (atBatEvent is PitchEventBase pitch)
                {
                    // Touches are built only when fielder actions exist; otherwise Touches stays
                    // as it was.
                    if (pitch.FielderActions?.Any() == true)
                    {
                        entity.Touches = AggregateTouches(pitch.FielderActions);
                    }
                    //specific scenario for "Pop up - tagged" where fielderactions aren't populated
                    if (pitch.FielderActions.IsEmpty() && pitch.AtBat.Result == AtBatResult.Pop_Up_Tagged &&
                        pitch.CatcherFielderAction != null && pitch.CatcherFielderAction.TouchAttributes.HasFlag(TouchAttributes.Catch))
                    {
                        // Fallback for a tagged pop-up with no fielder actions: when the catcher's
                        // action carries the Catch flag, the catcher is credited with a single
                        // catch touch.
                        entity.Touches = new List<Touch>() {
                            new Touch(){ Fielder = AggregatePlayer(pitch.CatcherShift), TouchAttribute = TouchAttribute.Catch}
                        };
                    }
                }
                
                // Contact is aggregated for every event type, not only pitches.
                entity.Contact = AggregateContact(atBatEvent);
                if (atBatEvent is IAtBatVideoEvent atBatVideoEvent)
                {
                    // Uses the entity's Owner as it stands after the field setup earlier in this
                    // loop.
                    entity.VideoGroup = AggregateVideoGroup(atBatVideoEvent, entity.Owner);
                }
                // Updated once per entity, so after a two-entity pick-off the caller holds the
                // result entity, not the attempt.
                prevBaseballEvent = entity;

            }

            return entities;
        }

        /// <summary>
        /// Always creates the attempt entity. Any event type other than PickOffAttempt also gets a
        /// second entity holding the outcome and the score before the event. EventTypeIndex is
        /// post-incremented, so with the counter at 2 the attempt gets 2, the result gets 3, and
        /// the caller is left with 4. With no pitch yet in the at-bat, PitchNumInPlateAppearance is
        /// 0.
        /// </summary>
        private static IEnumerable<BaseballEventEntity> CreatePickOffEvents(IPickOffEvent pickOffEvent, Pitch lastPitch, ref int pickOffNumberInGame)
        {
            var pickOffEvents = new List<BaseballEventEntity>();
            AggregatePickOffDetails(pickOffEvent, out PickoffType pickOffType, out PickoffType attemptType, out RunType runType);
            pickOffEvents.Add(new BaseballEventEntity
            {
                EventType = EventType.Pickoff,
                PitchNumInPlateAppearance = lastPitch?.DisplayIndex ?? 0,
                PickoffAttempt = AggregatePickOff(pickOffEvent, pickOffType, attemptType, isPickOffAttempt: true),
                EventTypeIndex = pickOffNumberInGame++,
                Name = attemptType.ToString(),
                RunType = runType
            });
            
            if (pickOffEvent.AtBatEventType != AtBatEventType.PickOffAttempt)
            {
                // A stored id is reused for the implied attempt only in the two-entity case.
                pickOffEvents[0].Id = ReuseImplicitPickOffAttemptId(pickOffEvent);
                pickOffEvents.Add(new BaseballEventEntity
                {
                    EventType = EventType.Pickoff,
                    PitchNumInPlateAppearance = lastPitch?.DisplayIndex ?? 0,
                    HomeTeamScore = pickOffEvent.ScoreBefore.Home,
                    AwayTeamScore = pickOffEvent.ScoreBefore.Away,
                    PickoffAttempt = AggregatePickOff(pickOffEvent, pickOffType, attemptType, isPickOffAttempt: false),
                    EventTypeIndex = pickOffNumberInGame++,
                    Name = pickOffType.ToString(),
                    RunType = runType
                });
            }
            return pickOffEvents;
        }

        /// <summary>
        /// Finds the stored entry whose id equals this pick-off's id, then the PickOffAttempt entry
        /// numbered just before it. For example, a match at EventNum 12 looks for an attempt at 11.
        /// Returns null when the event id is null or empty, when no entry matches, or when no
        /// preceding attempt exists.
        /// </summary>
        private static string ReuseImplicitPickOffAttemptId(IPickOffEvent pickOffEvent)
        {
            if (string.IsNullOrEmpty((string)pickOffEvent.Id))
                return null;

            var dbId = pickOffEvent.AtBat.DatabaseEventIds.FirstOrDefault(x => x.Id == pickOffEvent.Id);
            if (dbId == null)
                return null;

            var id = pickOffEvent.AtBat.DatabaseEventIds.FirstOrDefault(x => x.EventType == DatabaseEventType.PickOffAttempt && x.EventNum == dbId.EventNum - 1)?.Id;
            return id.HasValue ? (string)id.Value : null;
        }

        /// <summary>
        /// The attempt flag decides the result and event type: an attempt is marked Attempt with
        /// attemptType, while a result is mapped from pickOffType. The throw comes from the catcher
        /// or the pitcher according to IsCatcher. The legacy location comes from the raw base
        /// index.
        /// </summary>
        private static PickoffAttempt AggregatePickOff(IPickOffEvent pickOffEvent, PickoffType pickOffType, PickoffType attemptType, bool isPickOffAttempt)
        {
            return new PickoffAttempt
            {
                AttemptResult = isPickOffAttempt ? PickoffAttemptResult.Attempt : AggregatePickOffResult(pickOffType),
                FromFielder = pickOffEvent.IsCatcher ? AggregatePlayer(pickOffEvent.CatcherShift) : AggregatePlayer(pickOffEvent.PitcherShift),
                ToFielder = AggregatePickOffFielder(pickOffEvent, pickOffType),
                ToLocation = AggregatePickOffLocation(pickOffType),
                Event = isPickOffAttempt ? attemptType : pickOffType,
                IsCatcher = pickOffEvent.IsCatcher,
                LegacyToLocation = AggregateLocation(pickOffEvent.BaseIndex)
            };
        }

        /// <summary>
        /// These simple factories set only a name and an event type. Every other field is filled by
        /// the loop in CreateBaseballEventEntity.
        /// </summary>
        private static BaseballEventEntity AggregateBalk()
        {
            return new BaseballEventEntity {Name = "Balk", EventType = EventType.Balk};
        }

        private static BaseballEventEntity AggregateRunnerLeftEarly()
        {
            return new BaseballEventEntity {Name = "Runner Left Early", EventType = EventType.RunnerLeftEarly};
        }

        /// <summary>
        /// Only the challenge result is carried over, as the call type.
        /// </summary>
        private static BaseballEventEntity AggregateChallenge(Challenge challenge)
        {
            return new BaseballEventEntity
            {
                Name = "Challenge",
                EventType = EventType.Challenge,
                Challenge = new LanvaLix.Baseball.Consolidated.Source.Challenge
                {
                    CallType = challenge.Result
                }
            };
        }

        /// <summary>
        /// Timeouts and mound visits are both derived from the same interruption reason.
        /// </summary>
        private static BaseballEventEntity AggregateInterruptionOfPlay(InterruptionOfPlay interruption)
        {
            return new BaseballEventEntity
            {
                Name = "Interruption of Play",
                EventType = EventType.InterruptionOfPlay,
                Interruption = new Interruption
                {
                    Timeouts = ModelToDbConverter.CreateTimeouts(interruption.Reason),
                    MoundVisits = ModelToDbConverter.CreateMoundVisits(interruption.Reason)
                }
            };
        }

        private static BaseballEventEntity AggregateOther()
        {
            return new BaseballEventEntity { Name = "Other", EventType = EventType.Other};
        }

        private static BaseballEventEntity AggregateIntentionalWalk()
        {
            return new BaseballEventEntity { Name = "Intentional Walk", EventType = EventType.AutomaticIntentionalWalk};
        }
        
        /// <summary>
        /// Bases 1 to 3 map to First, Second and Third. Both 0 and 4 map to Batter, and any other
        /// value, such as 5 or -1, maps to None.
        /// </summary>
        private static RunnerLocation AggregateLocation(int baseIndex)
        {
            switch (baseIndex)
            {
                case 1: return RunnerLocation.First;
                case 2: return RunnerLocation.Second;
                case 3: return RunnerLocation.Third;
                case 0:
                case 4: return RunnerLocation.Batter;
                default: return RunnerLocation.None;
            }
        }

        /// <summary>
        /// A type in the first-base set resolves to the first baseman in the defense lineup after
        /// the event, and a type in the second-base set to the second baseman. Every other type
        /// falls through to the third baseman. A null lineup passes null to AggregatePlayer.
        /// </summary>
        private static LineupEntry AggregatePickOffFielder(IPickOffEvent pickOffEvent, PickoffType pickOffType)
        {
            if (_allPickOffs1B.Contains(pickOffType))
            {
                return AggregatePlayer(pickOffEvent.DefenseLineupAfter?.FirstOrDefault(x => x.Position == FieldPosition.First));
            }

            if (_allPickOffs2B.Contains(pickOffType))
            {
                return AggregatePlayer(pickOffEvent.DefenseLineupAfter?.FirstOrDefault(x => x.Position == FieldPosition.Second));
            }

            return AggregatePlayer(pickOffEvent.DefenseLineupAfter?.FirstOrDefault(x => x.Position == FieldPosition.Third));
        }
    }
}
