/*
 * Converts one game event's model details into the consolidated database records: fielding
 * touches, base-running type, base locations, the on-deck hitter, the runners on base, batter,
 * pitcher and catcher info, and the event number. AggregateTouches walks the fielder actions in
 * order and emits one Touch per action, plus error-only touches that share that action's order.
 * The smaller helpers map enums, indices and flags field by field. SetEventNumForEvent advances a
 * counter that the caller passes by ref, so it has to be called once per event in game order.
 */
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Source = LanvaLix.Baseball.Consolidated.Source;
using ThrowAccuracy = LanvaLix.Baseball.ThrowAccuracy;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;
using RunnerLocation = Pelberia.Baseball.Model.Games.RunnerLocation;
using TaggedType = Pelberia.Baseball.Model.Games.TaggedType;

namespace Pelberia.Baseball.Data
{
	/// <summary>
	/// A class used for converting data model objects to database backend objects.
	/// </summary>
	public static partial class ModelToDbConverterConsolidated
	{
		/// <summary>
		/// Builds a list of mulitple touches touches based off same player (continuous chain of defenders)
		/// </summary>
		private static List<Touch> AggregateTouches(IEnumerable<FielderAction> fielderActions)
		{
			// A null sequence yields an empty list rather than null, so callers can always
			// enumerate the result.
			List<Touch> aggregatedTouches = new();
			if (fielderActions == null)
				return aggregatedTouches;

			// Pre-incremented per action, so numbering starts at 1; for three actions where the
			// second has two errors, the touches get orders 1, 2, 2, 3.
			int touchOrder = 0;

			foreach (FielderAction action in fielderActions)
			{
				// The first error goes on the main touch and each further error becomes its own
				// extra touch below, so the array is materialized once and reused for both.
				FieldingError[] errors = ModelToDbConverter.CreateFieldingErrors(action.FielderErrors).ToArray();

				//Make a new touch for each error, even if it is the same player. Note that 0 (Error.NONE) will result in one touch.
				Touch touch = new()
				{
					Fielder = AggregatePlayer(action.FielderShift),
					NearBase = AggregateNearBase(action),
					NearPosition = AggregatePosition(action.NearestLocation),
					Tagged = AggregateTagged(action.TaggedType),
					TouchOrder = ++touchOrder,
					Error = errors.FirstOrDefault(),
					LegacyTouchAttributes = ModelToDbConverter.CreateTouchAttributes(action.TouchAttributes).ToList(),
				};

				// Converted once, then tested with Contains for each movement flag below.
				FieldingDirection[] directions = ModelToDbConverter.CreateFieldingDirections(action.FielderMovements);

				// Each error flag is a bit test on the same FielderErrors value, so an action
				// carrying both FIELDING and THROWING sets Fielded.Error and Thrown.ThrowError
				// together; the cutoff position is always NULL_POSITION on this path.
				touch.Fielded = new Fielded
				{
					Error = (action.FielderErrors & Error.FIELDING) > 0,
					Type = action.FieldingType,
					ExtraEffort = new FieldedExtraEffort
					{
						Diving = action.FielderExtraEfforts.HasFlag(FieldingExtraEfforts.DIVING),
						Barehanded = action.FielderExtraEfforts.HasFlag(FieldingExtraEfforts.FIELD_BAREHANDED),
						Jumping = action.FielderExtraEfforts.HasFlag(FieldingExtraEfforts.JUMPING),
						Lunging = action.FielderExtraEfforts.HasFlag(FieldingExtraEfforts.LUNGING),
						Sliding = action.FielderExtraEfforts.HasFlag(FieldingExtraEfforts.SLIDING),
					},
					Movement = new FieldedMovement
					{
						Comebacker = directions.Contains(FieldingDirection.BACK_TO_PLATE),
						MovingBack = directions.Contains(FieldingDirection.BACKWARD),
						MovingIn = directions.Contains(FieldingDirection.IN),
						MovingLeft = directions.Contains(FieldingDirection.LEFT),
						MovingRight = directions.Contains(FieldingDirection.RIGHT),
						MaxSpeedMph = action.MaxSpeed,
						TotalDistanceCoveredFeet = action.TotalDistanceCoveredFeet,
					},
					Cutoff = action.CutOff,
					CutoffPosition = Position.NULL_POSITION,
				};

				// Materialized as a list so the first entry can serve as the single ThrowType
				// while the full list is still stored.
				List<ThrowType> throwTypes = ModelToDbConverter.CreateThrowTypes(action.ThrowTypes).ToList();
				ThrowAccuracy[] throwAccuracies = ModelToDbConverter.CreateThrowAccuracies(action.ThrowAccuracies);
				ReceiveType[] receiveTypes = ModelToDbConverter.CreateReceiveTypes(action.ReceiveTypes);

				touch.Thrown = new Thrown
				{
					ThrowError = (action.FielderErrors & Error.THROWING) > 0,
					ThrowType = throwTypes.FirstOrDefault(),
					ThrowTypes = throwTypes,
					ThrowToBase = AggregateBase(action.ThrowToBase, false),
					ThrowAccuracy = new Source.ThrowAccuracy
					{
						OnTarget = throwAccuracies.Contains(ThrowAccuracy.ON_TARGET),
					},
					LegacyThrowAccuracies = throwAccuracies.ToList(),
					PickOffAttemptThrowType = action.PickOffAttemptThrowType
				};

				// HIGH wins when both HIGH and LOW are present; with neither, HighLow keeps
				// whatever default the new ThrowAccuracy object holds.
				if (throwAccuracies.Contains(ThrowAccuracy.HIGH))
				{
					touch.Thrown!.ThrowAccuracy!.HighLow = HighLow.High;
				}
				else if (throwAccuracies.Contains(ThrowAccuracy.LOW))
				{
					touch.Thrown!.ThrowAccuracy!.HighLow = HighLow.Low;
				}

				// Unlike HighLow, LeftRight always gets a value, with GUT as the fallback; for
				// accuracies {LOW, RIGHT} the result is Low and Right.
				if (throwAccuracies.Contains(ThrowAccuracy.LEFT))
				{
					touch.Thrown!.ThrowAccuracy!.LeftRight = LeftRight.Left;
				}
				else if (throwAccuracies.Contains(ThrowAccuracy.RIGHT))
				{
					touch.Thrown!.ThrowAccuracy!.LeftRight = LeftRight.Right;
				}
				else
				{
					touch.Thrown!.ThrowAccuracy!.LeftRight = LeftRight.GUT;
				}

				touch.Received = new Received
				{
					Error = (action.FielderErrors & Error.RECEIVING) > 0,
					ReceiveTypes = receiveTypes,
				};

				// receiveTypes can be null here; then the individual receive flags stay at their
				// defaults and ReceiveTypes itself holds null.
				if (receiveTypes != null)
				{
					touch.Received.Standard = receiveTypes.Contains(ReceiveType.STANDARD);
					touch.Received.Stretch = receiveTypes.Contains(ReceiveType.STRETCH);
					touch.Received.Scoop = receiveTypes.Contains(ReceiveType.SCOOP);
					touch.Received.Pick = receiveTypes.Contains(ReceiveType.PICK);
					touch.Received.Jump = receiveTypes.Contains(ReceiveType.JUMP);
				}

				aggregatedTouches.Add(touch);

				// Each extra touch copies TouchOrder from the touch built just before it, so every
				// touch from one action shares the same order. The extra touches get empty
				// sub-objects instead of null, so only Fielder, TouchOrder and Error carry data.
				foreach (FieldingError anErrorThatIsNotTheFirstOne in errors.Skip(1))
				{
					touch = new Touch
					{
						Fielder = AggregatePlayer(action.FielderShift),
						TouchOrder = touch.TouchOrder, //all in same order!
						Error = anErrorThatIsNotTheFirstOne,
						Fielded = new Fielded
						{
							ExtraEffort = new FieldedExtraEffort(),
							Movement = new FieldedMovement(),
							CutoffPosition = Position.NULL_POSITION,
						},
						Thrown = new Thrown { ThrowTypes = new List<ThrowType>() },
						Received = new Received(),
						Tagged = new Tagged(),
					};

					aggregatedTouches.Add(touch);
				}
			}

			return aggregatedTouches;
		}

		private static Tagged AggregateTagged(TaggedType taggedType)
			=> new()
			{
				Type = taggedType
			};

		/// <summary>
		/// Several running types collapse to IRREGULAR, and any unlisted value falls back to
		/// NON_BASE_MOVEMENT. FULL is the only case that looks at the at-bat result: it gives
		/// ADVANCE when atBatResult is in Advances, and NON_BASE_MOVEMENT otherwise.
		/// </summary>
		private static RunnerMovementHow AggregateRunType(BaseRunningType runType, AtBatResult atBatResult)
		{
			return runType switch
			{
				BaseRunningType.BALK => RunnerMovementHow.Balk,
				BaseRunningType.BEING_PICKED_OFF => RunnerMovementHow.PITCHOUT,
				BaseRunningType.BEING_THROWN_OUT_BY_CATCHER => RunnerMovementHow.BEING_THROWN_OUT_BY_CATCHER,
				BaseRunningType.DEBATABLE_SOMETHING_STILLS => RunnerMovementHow.BUNT,
				BaseRunningType.DEBATABLE_SOMETHING_STEALS => RunnerMovementHow.SQUEEZE,
				BaseRunningType.DEBATABLE_SOMETHING_PICKED => RunnerMovementHow.HIT_AND_RUN,
				BaseRunningType.FLYOUT => RunnerMovementHow.FLYOUT,
				BaseRunningType.FLYOUT_CAUGHT_STEALING => RunnerMovementHow.IRREGULAR,
				BaseRunningType.OTHER_NO_STEAL => RunnerMovementHow.IRREGULAR,
				BaseRunningType.OTHER_STEAL => RunnerMovementHow.IRREGULAR,
				BaseRunningType.PASSED_BALL => RunnerMovementHow.PASSED_BALL,
				BaseRunningType.STAY => RunnerMovementHow.STAY,
				BaseRunningType.STEAL => RunnerMovementHow.STOLEN_BASE,
				BaseRunningType.STEAL_ATTEMPT_FAILED => RunnerMovementHow.CAUGHT_STEALING,
				BaseRunningType.SCORE_ON_PASSED_BALL => RunnerMovementHow.SCORED_ON_PASSED_BALL,
				BaseRunningType.SCORE_ON_WILD_PITCH => RunnerMovementHow.SCORED_ON_WILD_PITCH,
				BaseRunningType.TAGGED_OUT_INCLUDES_GROUNDOUT => RunnerMovementHow.RUNNER_TAGGED_OUT,
				BaseRunningType.TIED_BY_PITCHER => RunnerMovementHow.BEING_THROWN_OUT_BY_PITCHER,
				BaseRunningType.WILD_PITCH => RunnerMovementHow.WILD_PITCH,
				BaseRunningType.OVER_RUN_BY_DBD => RunnerMovementHow.OVER_RUN_BY_DBD,
				BaseRunningType.DBD_TAGS_UP => RunnerMovementHow.DBD_TAGGED_UP,
				BaseRunningType.FULL =>
					Advances.Contains(atBatResult)
						? RunnerMovementHow.ADVANCE
						: RunnerMovementHow.NON_BASE_MOVEMENT,
				BaseRunningType.FLYOUT_SCORE => RunnerMovementHow.FLYOUT_SCORE,
				BaseRunningType.FORCED_ADVANCE => RunnerMovementHow.FORCED_ADVANCE,
				BaseRunningType.GROUNDED_INTO_DP => RunnerMovementHow.GROUNDED_INTO_DP,
				BaseRunningType.OTHER_ADVANCE => RunnerMovementHow.OTHER_ADVANCE,
				BaseRunningType.GROUNDOUT => RunnerMovementHow.GROUNDOUT,
				_ => RunnerMovementHow.NON_BASE_MOVEMENT
			};
		}

		/// <summary>
		/// Index 0 means HOME only when isEndBase is set; otherwise it maps to NULL, while 4 is
		/// HOME either way. AggregateTouches passes false, so a throw target of 0 becomes NULL.
		/// Values outside 0..4, such as -1 or 5, throw.
		/// </summary>
		private static RunnerLocation AggregateBase(int baseIndex, bool isEndBase)
		{
			// baseIndex is 0-based: 0 - Home, 1 - 1st, 2 - 2nd, 3 - 3rd, 4 - Home.

			return baseIndex switch
			{
				0 => isEndBase ? RunnerLocation.HOME : RunnerLocation.NULL,
				1 => RunnerLocation.FIRST,
				2 => RunnerLocation.SECOND,
				3 => RunnerLocation.THIRD,
				4 => RunnerLocation.HOME,
				_ => throw new ArgumentOutOfRangeException(nameof(baseIndex), baseIndex, "Value must be between 0 and 4.")
			};
		}

		/// <summary>
		/// Finds the lowest positive BatOrder above the batter's; entries with BatOrder 0 or below
		/// never count. A null batter yields null.
		/// </summary>
		private static LineupEntry AggregateOnDeck(IGameTeamLineup offenceLineupAfter, IGamePlayerShift batter)
		{
			if (batter == null)
				return null;

			IGamePlayerShift onDeck = offenceLineupAfter
				.Where(sh => sh.BatOrder > 0 && sh.BatOrder > batter.BatOrder)
				.OrderBy(sh => sh.BatOrder)
				.FirstOrDefault();

			// Wraps around the order: with the batter at 9 and a lineup of 1..9, the first query
			// finds nothing and this one picks 1. If no entry has a positive order,
			// AggregatePlayer receives null.
			onDeck ??= offenceLineupAfter
					.Where(sh => sh.BatOrder > 0)
					.OrderBy(sh => sh.BatOrder)
					.FirstOrDefault();

			return AggregatePlayer(onDeck);
		}

		/// <summary>
		/// A null runner set returns the shared EmptyRunnerConfiguration instance, not a new
		/// object; otherwise indices 1 to 3 are read as first, second and third base.
		/// </summary>
		private static RunnerConfiguration AggregateRunnerConfiguration(IReadOnlyRunnersOnBases runners)
		{
			if (runners == null)
			{
				return EmptyRunnerConfiguration;
			}

			return new RunnerConfiguration
			{
				RunnerOn1b = AggregatePlayer(runners[1]),
				RunnerOn2b = AggregatePlayer(runners[2]),
				RunnerOn3b = AggregatePlayer(runners[3]),
			};
		}

		/// <summary>
		/// Expects a non-null event, since BatHand and AdvancedTags are read without null checks.
		/// </summary>
		private static BatterInfo AggregateBatterInfo(IAtBatEvent atBatEvent)
		{
			BatterInfo batterInfo = new()
			{
				BattingSide = ModelToDbConverter.Convert(atBatEvent.BatHand),

				Hands = atBatEvent.AdvancedTags.Batter.BatterHandsPosition,
				Step = atBatEvent.AdvancedTags.Batter.BatterLegKick,

				Stride = atBatEvent.AdvancedTags.Batter.Stride.GetValueOrDefault(),
			};

			// The nullable stride feeds two fields: Stride takes false when unset, and
			// LegacyStride is set only when a value exists, with true mapping to BIG and false to
			// SMALL.
			if (atBatEvent.AdvancedTags.Batter.Stride.HasValue)
				batterInfo.LegacyStride = atBatEvent.AdvancedTags.Batter.Stride.Value ? Stride.BIG : Stride.SMALL;

			if (atBatEvent is Pitch pitch)
			{
				batterInfo.CheckSwing = pitch.CheckedSwing;

				// A checked swing overrides the pitch's own SwingType with CHECK_SWING.
				if (pitch.CheckedSwing)
					batterInfo.SwingType = SwingType.CHECK_SWING;
				else
					batterInfo.SwingType = pitch.SwingType;

				batterInfo.BuntType = pitch.BuntType;
			}

			return batterInfo;
		}

		private static PitcherInfo AggregatePitcherInfo(IAtBatEvent atBatEvent)
		{
			// Unlike the batter path, this accepts a null event; it then reports a right-handed
			// pitcher and leaves the advanced fields at their defaults.
			PitcherInfo pitcherInfo = new()
			{
				PitchingSide = ModelToDbConverter.Convert(atBatEvent?.PitchHand ?? Hand.RIGHT),
			};

			if (atBatEvent != null)
			{
				pitcherInfo.ArmAngle = atBatEvent.AdvancedTags.Pitcher.ArmReleaseAngle;
				pitcherInfo.Delivery = atBatEvent.AdvancedTags.Pitcher.PitchDelivery.GetValueOrDefault();
				pitcherInfo.MoundPosition = atBatEvent.AdvancedTags.Pitcher.MoundPosition;
				pitcherInfo.Step = atBatEvent.AdvancedTags.Pitcher.PitcherLegKick;
			}

			// The pitch count exists only on Pitch events, so other at-bat events leave
			// PitchesCount unset.
			if (atBatEvent is Pitch pitch)
				pitcherInfo.PitchesCount = pitch.TotalPitcherPitchesAfter;

			return pitcherInfo;
		}

		private static CatcherInfo AggregateCatcherInfo(Pitch pitch)
		{
			CatcherInfo catcherInfo = new();

			// A null pitch gives an empty CatcherInfo rather than null.
			if (pitch == null)
				return catcherInfo;

			// Each flag is an independent HasFlag test on CatcherAction, so several can be true at
			// once.
			catcherInfo.CatcherBlock = pitch.CatcherAction.HasFlag(CatcherAction.BLOCK);
			catcherInfo.CatcherDrop = pitch.CatcherAction.HasFlag(CatcherAction.DROP);
			catcherInfo.CatcherFrame = pitch.CatcherAction.HasFlag(CatcherAction.FRAME);
			catcherInfo.CatcherThrow = pitch.CatcherAction.HasFlag(CatcherAction.THROW);

			// The int cast truncates toward zero, so a pop time of 1987.6 ms is stored as 1987.
			catcherInfo.CatcherPopTimeMillis = (int)pitch.CatcherPopTime.TotalMilliseconds;

			catcherInfo.CatcherBasePositionX = pitch.CatcherBasePositionX;
			catcherInfo.CatcherBasePositionY = pitch.CatcherBasePositionY;
			catcherInfo.CatcherBasePositionZ = pitch.CatcherBasePositionZ;

			catcherInfo.CatcherCatchPositionX = pitch.CatcherCatchPositionX;
			catcherInfo.CatcherCatchPositionY = pitch.CatcherCatchPositionY;
			catcherInfo.CatcherCatchPositionZ = pitch.CatcherCatchPositionZ;

			catcherInfo.CatcherExchangeTime = pitch.CatcherExchangeTime;

			catcherInfo.CatcherThrowPositionX = pitch.CatcherThrowPositionX;
			catcherInfo.CatcherThrowPositionY = pitch.CatcherThrowPositionY;
			catcherInfo.CatcherThrowPositionZ = pitch.CatcherThrowPositionZ;
			catcherInfo.CatcherReleaseSpeedMph = pitch.CatcherReleaseSpeedMph;
			catcherInfo.CatcherThrowTrajectoryXc0 = pitch.CatcherThrowTrajectoryXc0;
			catcherInfo.CatcherThrowTrajectoryXc1 = pitch.CatcherThrowTrajectoryXc1;
			catcherInfo.CatcherThrowTrajectoryXc2 = pitch.CatcherThrowTrajectoryXc2;
			catcherInfo.CatcherThrowTrajectoryYc0 = pitch.CatcherThrowTrajectoryYc0;
			catcherInfo.CatcherThrowTrajectoryYc1 = pitch.CatcherThrowTrajectoryYc1;
			catcherInfo.CatcherThrowTrajectoryYc2 = pitch.CatcherThrowTrajectoryYc2;
			catcherInfo.CatcherThrowTrajectoryZc0 = pitch.CatcherThrowTrajectoryZc0;
			catcherInfo.CatcherThrowTrajectoryZc1 = pitch.CatcherThrowTrajectoryZc1;
			catcherInfo.CatcherThrowTrajectoryZc2 = pitch.CatcherThrowTrajectoryZc2;

			catcherInfo.CatcherTimeToBaseMillis = pitch.CatcherTimeToBaseMillis;

			return catcherInfo;
		}

		//This is needed because model to DB relies on their being an eventnumginame to abort in the case it's implicit and should not exist.
		private static void SetEventNumForEvent(IAtBatEvent atBatEvent, BaseballEventEntity newEntity, ref int eventNum)
		{
			// eventNum holds the last number assigned. A jump happens only when the database
			// number is ahead of the next expected value; for example, with eventNum 5 and a
			// database number of 8, 8 > 6 triggers the jump.
			if (
				atBatEvent is IDatabaseIdEvent dbEvent
				&& dbEvent.EventNum > eventNum + 1
				)
			{
				// Because of short-circuiting, PickoffAttempt is read only for implicit pickoff
				// holders; such an event with PO_NOT_AN_ATTEMPT takes the database number minus
				// one, 7 in the example, and any other event takes the database number itself, 8.
				if (
					atBatEvent.IsImplicitPickOffAttemptHolder()
					&& newEntity.PickoffAttempt.AttemptResult ==
					PickoffAttemptResult.
						PO_NOT_AN_ATTEMPT) //We only abort if it's not an event (truely implicit based on our rule).
				{
					eventNum = dbEvent.EventNum - 1;
					newEntity.EventNumInGame = eventNum;
				}
				else
				{
					eventNum = dbEvent.EventNum;
					newEntity.EventNumInGame = eventNum;
				}
			}
			else
			{
				// Without a gap, numbering continues sequentially: from 5, the entity gets 6 and
				// the counter moves to 6.
				newEntity.EventNumInGame = ++eventNum; //this is default so we can just do it here.
			}
		}
	}
}
