/*
 * Converts model-side pickoff, bunt, contact and base-running data into the consolidated database
 * shapes. The pickoff helpers classify a PickoffType by base and by outcome, using the static sets
 * _allPickOffs1B, _allPickOffs2B, _pickOff and _pickOffAttempt. AggregateAtBatEventRunners builds
 * a Runners snapshot for one at-bat event and converts each BaseRunning through AggregateRun.
 * AggregateRun gets its game event number from CalculateRunEventEventNum. The caller's eventNum
 * and atBatEventIndex counters are passed by ref through this chain, so numbering carries on
 * across events, and a per-event dictionary lets some run types share one event number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games; 
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.Model;
using BuntType = Pelberia.Baseball.Model.Games.BuntType;
using RunType = Pelberia.Baseball.Model.Games.RunType;
using RunnerLocation = Pelberia.Baseball.Model.Games.RunnerLocation;

namespace Pelberia.Baseball.Data
{
    public static partial class ModelToDbConverterConsolidated
    {
        // Converters for Consolidated Events
        private static RunnerLocation AggregatePickOffLocation(PickoffType pickOffType)
        {
            // The first-base set is checked before the second-base set. Any type in neither set
            // falls through to Third, including a type that belongs to no base set at all.
            if (_allPickOffs1B.Contains(pickOffType))
                return RunnerLocation.First;

            if (_allPickOffs2B.Contains(pickOffType))
                return RunnerLocation.Second;

            return RunnerLocation.Third;
        }

        /// <summary>
        /// The checks run in order, so a type found in both _pickOff and _pickOffAttempt is
        /// reported as PickedOff. Any type in neither set becomes Throw.
        /// </summary>
        private static PickoffAttemptResult AggregatePickOffResult(PickoffType pickOffResult)
        {
            if (_pickOff.Contains(pickOffResult))
                return PickoffAttemptResult.PickedOff;

            if (_pickOffAttempt.Contains(pickOffResult))
                return PickoffAttemptResult.Attempt;

            return PickoffAttemptResult.Throw;
        }

        /// <summary>
        /// Given a pickoff event (not the attempt), figures out what pickoff type it is, based on the base that is being run to. 
        /// </summary>
        private static void AggregatePickOffDetails(IPickOffEvent pickOffEvent, 
            out PickoffType pickoffType,
            out PickoffType attemptType,
            out RunType runType)
        {
            // The defaults are set before the switch so every out parameter is always assigned. An
            // event type outside the three cases, or a BaseIndex other than 1, 2 or 3, leaves
            // Other, None and Other.
            pickoffType = PickoffType.Other;
            runType = RunType.None;
            attemptType = PickoffType.Other;
            switch (pickOffEvent.PickOffType)
            {
                // For a double play, pickoffType and attemptType are both the attempt variant for
                // the base, and only runType records the double play. For example, BaseIndex 2
                // yields PickOffAttempt2B, DoublePlay2B and PickOffAttempt2B.
                case PickOffEventType.DoublePlay:
                {
                    switch (pickOffEvent.BaseIndex)
                    {
                            case 1:
                                pickoffType = PickoffType.PickOffAttempt;
                                runType = RunType.DoublePlay1B;
                                attemptType = PickoffType.PickOffAttempt;
                                break;
                            case 2:
                                pickoffType = PickoffType.PickOffAttempt2B;
                                runType = RunType.DoublePlay2B;
                                attemptType = PickoffType.PickOffAttempt2B;
                                break;
                            case 3:
                                pickoffType = PickoffType.PickOffAttempt3B;
                                runType = RunType.DoublePlay3B;
                                attemptType = PickoffType.PickOffAttempt3B;
                                break;
                    }
                    break;
                }
                // For a completed pickoff, pickoffType is the successful variant for the base and
                // attemptType is the matching attempt variant. BaseIndex 1 uses the unsuffixed
                // names PickOff and PickOffAttempt.
                case PickOffEventType.PickOff:
                {
                    switch (pickOffEvent.BaseIndex)
                    {
                            case 1:
                                pickoffType = PickoffType.PickOff;
                                runType = RunType.PickOff1B;
                                attemptType = PickoffType.PickOffAttempt;
                                break;
                            case 2:
                                pickoffType = PickoffType.PickOff2B;
                                runType = RunType.PickOff2B;
                                attemptType = PickoffType.PickOffAttempt2B;
                                break;
                            case 3:
                                pickoffType = PickoffType.PickOff3B;
                                runType = RunType.PickOff3B;
                                attemptType = PickoffType.PickOffAttempt3B;
                                break;
                    }
                    break;
                }
                // For a triple play, pickoffType is the PickOffError variant for the base, while
                // attemptType is still the attempt variant.
                case PickOffEventType.TripplePlay:
                {
                    switch (pickOffEvent.BaseIndex)
                    {
                            case 1:
                                pickoffType = PickoffType.PickOffError;
                                runType = RunType.TripplePlay1B;
                                attemptType = PickoffType.PickOffAttempt;
                                break;
                            case 2:
                                pickoffType = PickoffType.PickOffError2B;
                                runType = RunType.TripplePlay2B;
                                attemptType = PickoffType.PickOffAttempt2B;
                                break;
                            case 3:
                                pickoffType = PickoffType.PickOffError3B;
                                runType = RunType.TripplePlay3B;
                                attemptType = PickoffType.PickOffAttempt3B;
                                break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Several bunt types collapse onto one intent: BuntButter and SoftPop both give
        /// ButterflyBall, and BuntFlareBack and Flare both give FlairBack. Any bunt type not listed
        /// gives None.
        /// </summary>
        private static ContactIntent AggregateContactIntent(BuntType value)
        {
            switch (value)
            {
                case BuntType.BuntButter:
                    return ContactIntent.ButterflyBall;
                case BuntType.BuntFlareBack:
                    return ContactIntent.FlairBack;
                case BuntType.BuntHardPop:
                    return ContactIntent.HardPop;
                case BuntType.BuntPop:
                    return ContactIntent.Pop;
                case BuntType.Flare:
                    return ContactIntent.FlairBack;
                case BuntType.LayedUpSlider:
                    return ContactIntent.LayedUpSlider;
                case BuntType.SoftPop:
                    return ContactIntent.ButterflyBall;
                case BuntType.ToteFSlap:
                    return ContactIntent.ToteFSlap;
                default:
                    return ContactIntent.None;
            }
        }

        /// <summary>
        /// Returns null unless the event is a Pitch, so events that are not pitches carry no
        /// contact record.
        /// </summary>
        private static Contact AggregateContact(IAtBatEvent atBatEvent)
        {
            Contact converted = null;
            if (atBatEvent is Pitch pitch)
            {
                converted = new Contact
                {
                    BrokenBat = pitch.BrokenBat,
                    ContactImpact = pitch.HitQuality,
                    FieldZone = pitch.FieldZone,
                    ContactIntent = AggregateContactIntent(pitch.BuntType)
                };
                
                // Trajectory, exit speed, landing location and fielding location are read from the
                // at-bat and filled only on the last pitch of the at-bat. On earlier pitches these
                // fields keep their defaults.
                if (pitch.IsLastPitchInAtBat)
                {
                    converted.ContactType = atBatEvent.AtBat.HitTrajectory;
                    converted.ContactTypeAuto = atBatEvent.AtBat.HitTrajectoryAuto;
                    converted.ExitSpeedMph = pitch.ExitSpeedMph;
                    // Raw field coordinates are converted to the MLB coordinate frame. The
                    // at-bat's IsBaseball flag is passed through, and the out values are reused
                    // for the fielding location below.
                    CoordinatesHelper.Field.ToMLB(atBatEvent.AtBat.IsBaseball(), atBatEvent.AtBat.HitFallPositionX, atBatEvent.AtBat.HitFallPositionY, out var outX, out var outY);
                    converted.LandingLocationX = outX;
                    converted.LandingLocationY = outY;
                    CoordinatesHelper.Field.ToMLB(atBatEvent.AtBat.IsBaseball(), atBatEvent.AtBat.FieldPositionX, atBatEvent.AtBat.FieldPositionY, out outX, out outY);
                    converted.FieldingLocationX = outX;
                    converted.FieldingLocationY = outY;
                }

                // Hang time and ground-ball time exclude each other. A Ground trajectory fills
                // only GroundBallTimeMillis, and any other trajectory fills only
                // BallHangTimeMillis, leaving the other at 0. The cast truncates, so 1234.9 ms is
                // stored as 1234. Unlike the block above, this test reads the at-bat trajectory on
                // every pitch, not just the last one.
                converted.BallHangTimeMillis = pitch.AtBat.HitTrajectory != HitTrajectory.Ground
                    ? (long) pitch.BallHangTime.TotalMilliseconds
                    : 0;
                
                converted.GroundBallTimeMillis = pitch.AtBat.HitTrajectory == HitTrajectory.Ground
                    ? (long) pitch.GroundBallTime.TotalMilliseconds
                    : 0;
                // From here on, the tracking values are copied from the pitch on every pitch,
                // whether or not it ends the at-bat.
                converted.ZoneTimeMillis = (long) pitch.ZoneTime.TotalMilliseconds;
                converted.PositionAt110X = pitch.PositionAt110X;
                converted.PositionAt110Y = pitch.PositionAt110Y;
                converted.PositionAt110Z = pitch.PositionAt110Z;
                converted.DistanceLastTracked = pitch.DistanceLastTracked;
                converted.ContactPositionX = pitch.ContactPositionX;
                converted.ContactPositionY = pitch.ContactPositionY;
                converted.ContactPositionZ = pitch.ContactPositionZ;
                converted.HitSpinAxis = pitch.HitSpinAxis;
                converted.HitTrajectoryXc0 = pitch.HitTrajectoryXc0;
                converted.HitTrajectoryXc1 = pitch.HitTrajectoryXc1;
                converted.HitTrajectoryXc2 = pitch.HitTrajectoryXc2;
                converted.HitTrajectoryXc3 = pitch.HitTrajectoryXc3;
                converted.HitTrajectoryXc4 = pitch.HitTrajectoryXc4;
                converted.HitTrajectoryXc5 = pitch.HitTrajectoryXc5;
                converted.HitTrajectoryXc6 = pitch.HitTrajectoryXc6;
                converted.HitTrajectoryXc7 = pitch.HitTrajectoryXc7;
                converted.HitTrajectoryXc8 = pitch.HitTrajectoryXc8;
                converted.HitTrajectoryYc0 = pitch.HitTrajectoryYc0;
                converted.HitTrajectoryYc1 = pitch.HitTrajectoryYc1;
                converted.HitTrajectoryYc2 = pitch.HitTrajectoryYc2;
                converted.HitTrajectoryYc3 = pitch.HitTrajectoryYc3;
                converted.HitTrajectoryYc4 = pitch.HitTrajectoryYc4;
                converted.HitTrajectoryYc5 = pitch.HitTrajectoryYc5;
                converted.HitTrajectoryYc6 = pitch.HitTrajectoryYc6;
                converted.HitTrajectoryYc7 = pitch.HitTrajectoryYc7;
                converted.HitTrajectoryYc8 = pitch.HitTrajectoryYc8;
                converted.HitTrajectoryZc0 = pitch.HitTrajectoryZc0;
                converted.HitTrajectoryZc1 = pitch.HitTrajectoryZc1;
                converted.HitTrajectoryZc2 = pitch.HitTrajectoryZc2;
                converted.HitTrajectoryZc3 = pitch.HitTrajectoryZc3;
                converted.HitTrajectoryZc4 = pitch.HitTrajectoryZc4;
                converted.HitTrajectoryZc5 = pitch.HitTrajectoryZc5;
                converted.HitTrajectoryZc6 = pitch.HitTrajectoryZc6;
                converted.HitTrajectoryZc7 = pitch.HitTrajectoryZc7;
                converted.HitTrajectoryZc8 = pitch.HitTrajectoryZc8;
                converted.MaxHeight = pitch.MaxHeight;
                converted.MeasuredDurationMillis = pitch.MeasuredDuration;
                converted.LaunchAngleDegrees = pitch.LaunchAngleDegrees;
                converted.ExitDirectionAngle = pitch.ExitDirectionAngle;
                converted.SpinRpm = pitch.ContactSpinRpm;
                converted.DistanceFeet = pitch.ContactDistanceFeet;
                converted.BearingFeetHorizontal = pitch.BearingFeetHorizontal;
            }
            
            return converted;
        }

        /// <summary>
        /// score is set to true only when a running kept by the per-base grouping scores. The
        /// eventNum and atBatEventIndex counters are advanced by each AggregateRun call, and the
        /// caller sees the updated values. target may be null; the ?. check below then treats it as
        /// not an Attempt.
        /// </summary>
        private static Runners AggregateAtBatEventRunners(IAtBatEvent atBatEvent, PickoffAttempt target, out bool score, ref int eventNum, ref int atBatEventIndex)
        {
            var converted = new Runners();
            score = false;

            // Four snapshots are taken: runners at the start of this event, at the end of the
            // whole at-bat (EventRunners), at the end of the previous pitch event in the half
            // inning (null when there is none), and at the end of this event. The on-deck data is
            // also taken here.
            converted.RunnerConfigurationStart = AggregateRunnerConfiguration(atBatEvent.StartRunnersOnBase);
            // If pitch, get advanced runner tags
            if (atBatEvent is IPitchEvent pitchEvent)
                converted.AdvancedTags = pitchEvent.AdvancedRunnerTags?
                    .Select(t => 
                        new RunnerAdvancedTags
                        {
                            Runner = AggregatePlayer(t.Key.GetShiftAfter(atBatEvent)),
                            DelayedSteal = t.Value.DelayedSteal,
                            RawSlide = t.Value.Slide,
                            RunnerGoing = t.Value.RunnerGoing
                        }).ToList();
            converted.EventRunners = AggregateRunnerConfiguration(atBatEvent.AtBat.EndRunnersOnBase);
            converted.EventOnDeck = AggregateOnDeck(atBatEvent.OffenseLineupAfter, atBatEvent.BatterShift);
            converted.PrevEventRunners = AggregateRunnerConfiguration(atBatEvent.AtBat.PreviousPitchEventInInningHalf?.EndRunnersOnBase);
            converted.RunnerConfigurationEnd = AggregateRunnerConfiguration(atBatEvent.EndRunnersOnBase);

            // With no base runnings, AllMovements and the four per-base runner slots stay unset,
            // and score stays false.
            if (atBatEvent.BaseRunnings.Any())
            {
                // One dictionary is shared by every AggregateRun call for this event. A run type
                // that needs a unique event number therefore gets the same number each time it
                // appears in this event.
                var eventNumForRunType = new Dictionary<RunType, int>();
                // For an implicit pickoff-attempt holder whose target is a plain Attempt,
                // AllMovements is null rather than an empty list. The per-base runner slots below
                // are still filled in.
                if (atBatEvent.IsImplicitPickOffAttemptHolder() && target?.AttemptResult == PickoffAttemptResult.Attempt)
                {
                    converted.AllMovements = null;
                }
                else
                {
                    // Every running is converted here, and each kept running is converted again
                    // below. So atBatEventIndex advances once per AllMovements entry and once per
                    // per-base slot, and eventNum may advance on both passes.
                    converted.AllMovements = new List<RunnerMovement>();
                    foreach (var running in atBatEvent.BaseRunnings)
                        converted.AllMovements.Add(AggregateRun(running, atBatEvent, eventNumForRunType, ref eventNum, ref atBatEventIndex));
                }

                // Collapses runnings that share a starting base to one per FromBase, keeping the
                // running with the furthest advance.
                var orderedRunnings = atBatEvent.BaseRunnings
                    .GroupBy(x => x.FromBase)
                    .Select(g => g.OrderByDescending(x => x.ToBase).First())
                    .ToList();

                // Each kept running is filed by its starting base (0 is the batter). Starting
                // bases outside 0 to 3 are dropped.
                foreach (var orderedRunning in orderedRunnings) 
                {
                    switch (orderedRunning.FromBase)
                    {
                        case 0:
                            converted.RunnerAtBat = AggregateRun(orderedRunning, atBatEvent, eventNumForRunType, ref eventNum, ref atBatEventIndex);
                            break;
                        case 1:
                            converted.RunnerOnFirst = AggregateRun(orderedRunning, atBatEvent, eventNumForRunType, ref eventNum, ref atBatEventIndex);
                            break;
                        case 2:
                            converted.RunnerOnSecond = AggregateRun(orderedRunning, atBatEvent, eventNumForRunType, ref eventNum, ref atBatEventIndex);
                            break;
                        case 3:
                            converted.RunnerOnThird = AggregateRun(orderedRunning, atBatEvent, eventNumForRunType, ref eventNum, ref atBatEventIndex);
                            break;
                    }
                }

                // Only the kept runnings are checked, so a scoring running dropped by the grouping
                // does not set score.
                if (orderedRunnings.Any(x => x.IsScore))
                    score = true;
            }

            return converted;
        }
        
        /// <summary>
        /// Builds a runner snapshot for a pickoff attempt without processing any base runnings.
        /// AllMovements and the per-base slots stay unset, score is always false, and no event
        /// numbers or indexes are consumed.
        /// </summary>
        private static Runners AggregateAtBatEventRunnersForPOA(IAtBatEvent atBatEvent, out bool score)
        {
            var converted = new Runners();
            score = false;

            converted.RunnerConfigurationStart = AggregateRunnerConfiguration(atBatEvent.StartRunnersOnBase);
            
            // runner configuration is the same as the start 
            converted.RunnerConfigurationEnd = AggregateRunnerConfiguration(atBatEvent.StartRunnersOnBase);
            
            // If pitch, check for advanced runner tags 
            if (atBatEvent is IPitchEvent pitchEvent)
                converted.AdvancedTags = pitchEvent.AdvancedRunnerTags?
                    .Select(t => 
                        new RunnerAdvancedTags
                        {
                            Runner = AggregatePlayer(t.Key.GetShiftAfter(atBatEvent)),
                            DelayedSteal = t.Value.DelayedSteal,
                            RawSlide = t.Value.Slide,
                            RunnerGoing = t.Value.RunnerGoing
                        }).ToList();
            
            // The at-bat end, on-deck and previous pitch-event snapshots are built the same way as
            // in AggregateAtBatEventRunners.
            converted.EventRunners = AggregateRunnerConfiguration(atBatEvent.AtBat.EndRunnersOnBase);
            converted.EventOnDeck = AggregateOnDeck(atBatEvent.OffenseLineupAfter, atBatEvent.BatterShift);
            converted.PrevEventRunners = AggregateRunnerConfiguration(atBatEvent.AtBat.PreviousPitchEventInInningHalf?.EndRunnersOnBase);

            return converted;
        }

        /// <summary>
        /// A null running returns null, which leaves its per-base slot or list entry null. Index
        /// takes the current counter value and then increments it, so a counter at 5 gives Index 5
        /// and leaves 6. Name and Description both hold the run type's name.
        /// </summary>
        private static RunnerMovement AggregateRun(BaseRunning running, IAtBatEvent atBatEvent, Dictionary<RunType, int> eventNumForRunType, ref int eventNum, ref int atBatEventIndex)
        {
            if (running == null)
                return null;

            var runEvent = ModelToDbConverter.GetRunType(running);
            
            var runEventEventNum = CalculateRunEventEventNum(atBatEvent.AtBat, running, runEvent, eventNumForRunType, ref eventNum);

            var converted = new RunnerMovement
            {
                LocationStart = AggregateBase(running.FromBase),
                LocationEnd = AggregateBase(running.ToBase, finalBase: true),
                How = AggregateRunType(running.Result, atBatEvent.AtBat.Result),
                LegacyEvent = runEvent,
                Name = runEvent.ToString(),
                Score = running.IsScore,
                RunKind = ModelToDbConverter.GetRunKind(running),
                Modifier = ModelToDbConverter.GetRunModifier(running.Result),
                Description = runEvent.ToString(),
                EventNumInGame = runEventEventNum,
                Index = atBatEventIndex++,
                Touches = null,
                LeadDistanceFeetPrimary = running.LeadDistanceFeetPrimary,
                LeadDistanceFeetSecondary = running.LeadDistanceFeetSecondary,
                MaxSpeedMph = running.MaxSpeedMph
            };

            //Shift aware player aggregation for actual plays
            var shift = running.Player.GetShiftAfter(atBatEvent);

            if (shift != null)
            {
                converted.Player = AggregatePlayer(shift);

            }
            else
            {
                //Shift not aware player aggregation for speculated field options
                converted.Player = AggregatePlayer(running.Player);
            }
            
            // Rbi is true only when the runner scores, the at-bat result is a ball in play, and
            // this event is a Pitch whose own result is a hit. A run scored on a walk, or on an
            // in-play result that is not a hit, gives false.
            converted.Rbi = running.IsScore && atBatEvent.AtBat.Result.IsBallInPlay() && atBatEvent is Pitch pitch && pitch.Result.IsHit();

            return converted;
        }

        /// <summary>
        /// When CheckShouldAssignUniqueEventNum is true, the first running of that run type in the
        /// dictionary's scope computes a number and stores it, and later ones reuse it. Other run
        /// types compute a fresh number on each call. The initial -1 is always overwritten.
        /// </summary>
        private static int CalculateRunEventEventNum(AtBat atBat, BaseRunning running, RunType runEvent, Dictionary<RunType, int> eventNumForRunType, ref int eventNum)
        {
            int runEventEventNum = -1;
            if (runEvent.CheckShouldAssignUniqueEventNum())
            {
                if (eventNumForRunType.ContainsKey(runEvent))
                {
                    runEventEventNum = eventNumForRunType[runEvent];
                }
                else
                {
                    runEventEventNum = CalculateRunEventEventNum(atBat, running, ref eventNum);
                    eventNumForRunType.Add(runEvent, runEventEventNum);
                }
            }
            else
            {
                runEventEventNum = CalculateRunEventEventNum(atBat, running, ref eventNum);
            }

            return runEventEventNum;
        }

        /// <summary>
        /// If the running's pitch event is a Pitch that ends its at-bat with a ball in play or a
        /// walk, the running shares the at-bat's event number. Otherwise the call takes the next
        /// game number.
        /// </summary>
        private static int CalculateRunEventEventNum(AtBat atBat, BaseRunning running, ref int eventNum)
        {
            int runEventEventNum;
            if (running.PitchEvent is Pitch &&
                running.PitchEvent.IsLastPitchEventInAtBat &&
                (((IAtBatEvent) running.PitchEvent).AtBat.Result.IsBallInPlay() || ((IAtBatEvent) running.PitchEvent).AtBat.Result.IsWalk()))
            {
                // An EventNum of 0 means unassigned, so the first qualifying running assigns it
                // lazily on the AtBat model itself. For example, with eventNum at 12 the at-bat
                // gets 13, and later qualifying runnings reuse 13 without advancing the counter.
                // The test above reads the running's own pitch event, but the number is stored on
                // the atBat argument.
                if (atBat.EventNum == 0)
                    atBat.EventNum = ++eventNum;
                runEventEventNum = atBat.EventNum;
            }
            else
            {
                // Each running that does not qualify consumes a new number, e.g. 13 then 14.
                runEventEventNum = ++eventNum;
            }

            return runEventEventNum;
        }

        /// <summary>
        /// Maps the fielder's position to the base that fielder covers. Only the first, second and
        /// third basemen map to a base; every other position, including the catcher, gives Unknown.
        /// </summary>
        private static RunnerLocation AggregateNearBase(FielderAction action)
        {
            switch (action.FielderShift.Position)
            {
                case FieldPosition.FirstBase:
                    return RunnerLocation.First;

                case FieldPosition.SecondBase:
                    return RunnerLocation.Second;

                case FieldPosition.ThirdBase:
                    return RunnerLocation.Third;

                default:
                    return RunnerLocation.Unknown;
            }
        }
        
    }
}
