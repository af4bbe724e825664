/*
 * Turns lineup changes and practice-session at bats into flat event entities, handing out numbers
 * from counters that all the methods share by ref. The public practice entry passes the per-list
 * builder to CreateEventEntities. For each at bat, that builder sends every lineup change to a
 * path that emits one action per substitution pair, and every other event to a single-event
 * converter. It then flags the last stored event of the at bat, may add a synthetic initial plate
 * appearance, and stamps legacy event numbers. The order of these calls decides every number the
 * counters produce.
 */
#pragma warning disable IDE0060 // Remove unused parameter

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;

namespace Pelberia.Baseball.Data
{
	public static partial class ModelToDbConverterConsolidated
	{
		/// <summary>
		/// Emits one action per substitution pair, except removal-only pairs that the next check
		/// skips. The entities, their EventNumInGame key and an EventId setter are then passed to
		/// ReuseIds.
		/// </summary>
		private static IEnumerable<BaseballEventEntity> CreateBaseballEventEntitiesFromLineupChange(CompositeLineupChange lineupChange,
			ref Pitch lastPitch, ref int eventNum, ref int actionEntityIndex, ref int atBatEventIndex)
		{
			var ret = new List<BaseballEventEntity>();

			foreach (var substitution in lineupChange.LineupChanges)
			{
				if (substitution.Item2 == null && substitution.Item1 != null)
				{
					// Example: for the pairs (A, null) and (B, A), the second pair's Item2 player
					// equals A, so (A, null) is skipped and only one action is built.
					if (lineupChange.LineupChanges.Any(ch2 => ch2.Item2?.GamePlayer == substitution.Item1?.GamePlayer))
						continue; // don't add PlayerRemoved event if we are going to also add a PositionChanged event with the same player
				}

				// Postfix increment: the first action takes the incoming index, and the shared
				// counter ends one past the last action emitted.
				var action = AggregateAction(lineupChange, substitution, actionEntityIndex++, ref lastPitch, ref eventNum, ref atBatEventIndex);
				action.ActionIsHidden = lineupChange.HiddenSubstitution;
				ret.Add(action);
			}

			ReuseIds(lineupChange, ret, x => x.EventNumInGame, (x, eventId) => x.EventId = eventId);

			return ret;
		}

		private static BaseballEventEntity AggregateAction(IAtBatEvent atBatEvent,
			Tuple<IGamePlayerShift, IGamePlayerShift> substitution,
			int actionEntityIndex, ref Pitch lastPitch, ref int eventNum, ref int atBatEventIndex)
		{
			// Count, scores and the previous pitch index come from the state before the event, and
			// the index is 0 when no pitch has been seen in this at bat.
			var actionType = AggregateActionType(atBatEvent.AtBat, substitution);
			var ret = new BaseballEventEntity
			{
				EventType = EventType.Action,
				Substitution = AggregateSubstitution(actionType),
				Name = actionType.ToString(),
				Count = AggregateCount(atBatEvent.CountBefore),
				HomeTeamScore = atBatEvent.ScoreBefore.Home,
				AwayTeamScore = atBatEvent.ScoreBefore.Away,
				Score = false,
				Description = actionType.ToString(),
				Runners = null,
				ActionResult = actionType,
				ActionPlayer = AggregatePlayer(substitution.Item2),
				ActionSubstitutedPlayer = AggregatePlayer(substitution.Item1),
				ActionPreviousPitchNumInPlateAppearance = lastPitch?.DisplayIndex ?? 0
			};

			// Runners are built after SetBaseballEntityFields, so they read the PickoffAttempt
			// value the entity holds by then; both helpers may advance eventNum.
			SetBaseballEntityFields(atBatEvent, ret, actionEntityIndex, ref eventNum);
			ret.Runners = AggregateAtBatEventRunners(atBatEvent,
				ret.PickoffAttempt, out bool _, ref eventNum, ref atBatEventIndex);
			// Reset after the helpers, so an action is never flagged as scoring whatever they set.
			ret.Score = false;

			return ret;
		}

		private static ActionType AggregateActionType(AtBat atBat, Tuple<IGamePlayerShift, IGamePlayerShift> change)
		{
			// The offense test runs first, so any pair that touches an offensive player is
			// OffensiveSubstitution, even a position move.
			if (change.Item1?.GamePlayer?.GameTeam == atBat.InningHalf.OffenseTeam
				|| change.Item2?.GamePlayer?.GameTeam == atBat.InningHalf.OffenseTeam)
				return ActionType.OffensiveSubstitution;

			// This is checked before the pitcher test, so a fielder already in the game moving to
			// the mound counts as DefensiveSwitch, not PitchingSubstitution.
			if (change.Item1?.GamePlayer?.Id == change.Item2?.GamePlayer?.Id)
				return ActionType.DefensiveSwitch;

			// Only a pair whose players differ and whose Item2 is at Pitcher gets here as a
			// pitching change; every other pair is DefensiveSubstitution.
			if (change.Item2?.Position == FieldPosition.Pitcher)
				return ActionType.PitchingSubstitution;

			return ActionType.DefensiveSubstitution;
		}

		private static Substitution AggregateSubstitution(ActionType actionType)
		{
			// One case for each of the four substitution action types.
			switch (actionType)
			{
				case ActionType.OffensiveSubstitution:
					return Substitution.SubstitutionOffensive;
				case ActionType.DefensiveSwitch:
					return Substitution.PositionChange;
				case ActionType.PitchingSubstitution:
					return Substitution.SubstitutionPitching;
				case ActionType.DefensiveSubstitution:
					return Substitution.SubstitutionDefensive;
			}

			// Any other ActionType maps to Substitution.None.
			return Substitution.None;
		}

		#region Practice

		/// <summary>
		/// Keys of the result are the at-bat events, plus the AtBat itself when an initial plate
		/// appearance is added for it.
		/// </summary>
		public static IReadOnlyDictionary<object, PracticeEventEntity[]> CreatePracticeSessionEventEntities(AtBat startAtBat, AtBat endAtBat) =>
			CreateEventEntities(startAtBat, endAtBat, CreatePracticeSessionEventEntities);

		private static IReadOnlyDictionary<object, PracticeEventEntity[]> CreatePracticeSessionEventEntities(
			IEnumerable<AtBat> atBats, ref int eventNum, ref int legacyEntityIndex, ref int pitchNumberInGame, ref int pickOffNumberInGame)
		{
			var ret = new Dictionary<object, PracticeEventEntity[]>();

			// Kept across at bats, so the single-event converter can see the previous entity past
			// an at-bat boundary.
			PracticeEventEntity prevBaseballEvent = null;

			foreach (var atBat in atBats)
			{
				var atBatEventEntities = new List<PracticeEventEntity>();

				// The pitch and the index within the at bat restart for each at bat.
				Pitch lastPitch = null;
				var atBatEventIndex = 0;

				// Example: legacyEntityIndex 10 becomes 11, and lineup actions start at 11. With 2
				// lineup changes counted it becomes 13, and other events get 13.
				legacyEntityIndex++;
				int numInLineFile = legacyEntityIndex;
				legacyEntityIndex += CountLineupChanges(
					atBat.Events.OfType<CompositeLineupChange>().SelectMany(e => e.LineupChanges).ToArray());

				// Replay events are kept only when Replay.IsSeparateEvent is set.
				foreach (var atBatEvent in atBat.Events.Where(e => e.AtBatEventType != AtBatEventType.Replay || Pelberia.Baseball.Model.Games.Replay.IsSeparateEvent))
				{
					var baseballEvents = CreatePracticeSessionEventEntities(atBatEvent,
						legacyEntityIndex, ref lastPitch, ref prevBaseballEvent, ref eventNum,  ref numInLineFile,
						ref pitchNumberInGame, ref pickOffNumberInGame, ref atBatEventIndex);

					// Dictionary.Add throws if the same event object appears twice.
					ret.Add(atBatEvent, baseballEvents);

					atBatEventEntities.AddRange(baseballEvents);
				}

				// This runs before the initial plate appearance is appended, so the synthetic
				// entity is never picked as last.
				AggregateLastEventInAtBat(atBat, atBatEventEntities);

				var initialPlateAppearance = ShouldAddInitialPlateAppearance(atBat);
				if (initialPlateAppearance)
				{
					// AggregateSessionInitialPlateAppearance advances eventNum itself, so each
					// branch that keeps the at bat moves the counter by one.
					var startPA = AggregateSessionInitialPlateAppearance(atBat, legacyEntityIndex, ref eventNum);

					ret.Add(atBat, new[] { startPA });
					atBatEventEntities.Add(startPA);
				}
				else if (atBatEventEntities.IsEmpty())
				{
					// Remove empty AtBats (where no events were added) but keep initial plate appearances (which should always have at least one event added)
					if (atBat.Events.IsEmpty) atBat.Remove();
					// Skipping here leaves atBat.EventNum unchanged and gives no legacy numbers to
					// this at bat.
					continue;
				}
				else
				{
					eventNum++;
				}

				foreach (var baseballEventEntity in atBatEventEntities)
				{
#pragma warning disable IDE0162 // Simplify switch
					// Actions and initial plate appearances keep their own number; other entities
					// take the at bat's closing eventNum unless one is already set.
					switch (baseballEventEntity.EventType)
					{
						case EventType.Action:
						case EventType.InitialPlateAppearanceMovements:
							baseballEventEntity.LegacyEntityEventNumInGame = baseballEventEntity.EventNumInGame;
							break;
						default:
							if (baseballEventEntity.LegacyEntityEventNumInGame == 0)
							{
								baseballEventEntity.LegacyEntityEventNumInGame = eventNum;
							}
							break;
					}
#pragma warning restore IDE0162
				}

				// Records the counter value after this at bat so later code can read it.
				atBat.EventNum = eventNum;
            }

			return ret;
		}

		private static PracticeEventEntity[] CreatePracticeSessionEventEntities(IAtBatEvent atBatEvent, int legacyEntityIndex, ref Pitch lastPitch, ref PracticeEventEntity prevBaseballEvent,
			ref int eventNum, ref int actionEntityIndex, ref int pitchNumberInGame, ref int pickOffNumberInGame, ref int atBatEventIndex)
		{
			var ret = new List<PracticeEventEntity>();

			// An OffenseChange event is cast to CompositeLineupChange; an object of another class
			// with this type throws InvalidCastException.
			if (atBatEvent.AtBatEventType == AtBatEventType.OffenseChange)
				ret.AddRange(CreatePracticeSessionEventEntitiesFromLineupChange((CompositeLineupChange)atBatEvent,
					ref lastPitch, ref eventNum, ref actionEntityIndex, ref atBatEventIndex));
			else
				ret.AddRange(CreatePracticeSessionEventEntity(atBatEvent, legacyEntityIndex, ref lastPitch, ref prevBaseballEvent,
					ref eventNum, ref pitchNumberInGame, ref pickOffNumberInGame, ref atBatEventIndex));

			return ret.ToArray();
		}

		/// <summary>
		/// Same skip rule and numbering as the baseball lineup path, but builds
		/// PracticeEventEntity.
		/// </summary>
		private static IEnumerable<PracticeEventEntity> CreatePracticeSessionEventEntitiesFromLineupChange(CompositeLineupChange lineupChange,
			ref Pitch lastPitch, ref int eventNum, ref int actionEntityIndex, ref int atBatEventIndex)
		{
			var ret = new List<PracticeEventEntity>();

			foreach (var substitution in lineupChange.LineupChanges)
			{
				if (substitution.Item2 == null && substitution.Item1 != null)
				{
					if (lineupChange.LineupChanges.Any(ch2 => ch2.Item2?.GamePlayer == substitution.Item1?.GamePlayer))
						continue; // don't add PlayerRemoved event if we are going to also add a PositionChanged event with the same player
				}

				var action = AggregateSessionAction(lineupChange, substitution, actionEntityIndex++, ref lastPitch, ref eventNum, ref atBatEventIndex);
				action.ActionIsHidden = lineupChange.HiddenSubstitution;
				ret.Add(action);
			}

			ReuseIds(lineupChange, ret, x => x.EventNumInGame, (x, eventId) => x.EventId = eventId);

			return ret;
		}

		private static PracticeEventEntity AggregateSessionAction(IAtBatEvent atBatEvent,
			Tuple<IGamePlayerShift, IGamePlayerShift> substitution,
			int actionEntityIndex, ref Pitch lastPitch, ref int eventNum, ref int atBatEventIndex)
		{
			// Same field rules as AggregateAction, including resetting Score after the helpers.
			var actionType = AggregateActionType(atBatEvent.AtBat, substitution);
			var ret = new PracticeEventEntity
			{
				EventType = EventType.Action,
				Substitution = AggregateSubstitution(actionType),
				Name = actionType.ToString(),
				Count = AggregateCount(atBatEvent.CountBefore),
				HomeTeamScore = atBatEvent.ScoreBefore.Home,
				AwayTeamScore = atBatEvent.ScoreBefore.Away,
				Score = false,
				Description = actionType.ToString(),
				Runners = null,
				ActionResult = actionType,
				ActionPlayer = AggregatePlayer(substitution.Item2),
				ActionSubstitutedPlayer = AggregatePlayer(substitution.Item1),
				ActionPreviousPitchNumInPlateAppearance = lastPitch?.DisplayIndex ?? 0
			};

			SetBaseballEntityFields(atBatEvent, ret, actionEntityIndex, ref eventNum);
			ret.Runners = AggregateAtBatEventRunners(atBatEvent,
				ret.PickoffAttempt, out bool _, ref eventNum, ref atBatEventIndex);
			ret.Score = false;

			return ret;
		}

		private static void AggregateLastEventInAtBat(AtBat atBat, IEnumerable<PracticeEventEntity> atBatEventEntities)
		{
			// Scans from the end; if no entity's type CanBeLastDbEventInAtBat, nothing is flagged.
			var lastRealEvent = atBatEventEntities.Reverse()
				.FirstOrDefault(e => e.EventType.CanBeLastDbEventInAtBat());

			if (lastRealEvent == null) return;

			lastRealEvent.LastEventInAtbat = true;

			if (lastRealEvent.EventType == EventType.Out && lastRealEvent.PickoffAttempt != null)
			{
				// if the out isn't a pickoff, also mark the last pickoff as the last event in the at bat
				PracticeEventEntity implicitPickOffAttemptBeforePickOffOutOrError = null;

				// When the out's own pickoff is not explicit, the entity just before it in
				// original order is flagged too, but only if it is an Out with an explicit pickoff
				// attempt.
				if (!lastRealEvent.PickoffAttempt.Event.IsPickOffAttempt()) // is the pickoff implicit?
				{
					implicitPickOffAttemptBeforePickOffOutOrError = atBatEventEntities
						.Reverse()
						.SkipWhile(e => e != lastRealEvent)
						.Skip(1)
						.FirstOrDefault(e => e != lastRealEvent);

					if (implicitPickOffAttemptBeforePickOffOutOrError != null
						&& implicitPickOffAttemptBeforePickOffOutOrError.EventType == EventType.Out
						&& implicitPickOffAttemptBeforePickOffOutOrError.PickoffAttempt != null
						&& implicitPickOffAttemptBeforePickOffOutOrError.PickoffAttempt.Event.IsPickOffAttempt())
					{
						implicitPickOffAttemptBeforePickOffOutOrError.LastEventInAtbat = true;
					}
					else
					{
						// Cleared so the catcher check below anchors on lastRealEvent instead of a
						// candidate that was rejected.
						implicitPickOffAttemptBeforePickOffOutOrError = null;
					}
				}

				// For a catcher pickoff in the last at bat of the inning half, the entity just
				// before the anchor is also flagged when it is a Play.
				if (lastRealEvent.PickoffAttempt.IsCatcher && atBat == atBat.InningHalf.LastAtBat)
				{
					var caughtStealingEvent = atBatEventEntities.Reverse()
						.SkipWhile(e => e != (implicitPickOffAttemptBeforePickOffOutOrError ?? lastRealEvent))
						.Skip(1)
						.FirstOrDefault();

					if (caughtStealingEvent != null && caughtStealingEvent.EventType == EventType.Play)
					{
						caughtStealingEvent.LastEventInAtbat = true;
					}
				}
			}
		}

		private static PracticeEventEntity AggregateSessionInitialPlateAppearance(AtBat practiceAtBat, int legacyEntityIndex, ref int eventNum)
		{
			var practiceEvent = new PracticeEventEntity
			{
				Id = ReuseInitialPlateAppearanceId(practiceAtBat),
				Name = "Initial Plate Appearance",
				EventType = EventType.InitialPlateAppearanceMovements,
				EventNumInGame = ++eventNum,
				LegacyEntityIndexInGame = legacyEntityIndex - 1,
				EventId = practiceAtBat.Id.Id,
				EventIid = practiceAtBat.Id.Iid,
				Outs = practiceAtBat.OutsCountAfter,
				PrevOuts = practiceAtBat.OutsCountBefore,
				Contact = new Contact(),
				Runners = new Runners(),
				BatterInfo = new BatterInfo(),
				PitcherInfo = new PitcherInfo(),
				CatcherInfo = new CatcherInfo()
			};

			SetBaseballEntityFields(practiceAtBat, practiceEvent);

			var pitcher = AggregatePlayer(practiceAtBat.PitcherShift);
			practiceEvent.Catcher = AggregatePlayer(practiceAtBat.StartCatcherShift);

			// The defense comes from the ending lineup, but the catcher comes from the starting
			// shift; the pitcher is built only to pass in here.
			practiceEvent.Defense = AggregateDefense(practiceAtBat.EndDefenseLineup, null, pitcher, practiceEvent.Catcher);
			practiceEvent.Batter = AggregatePlayer(practiceAtBat.BatterShift);
			practiceEvent.Runners.RunnerConfigurationStart = AggregateRunnerConfiguration(practiceAtBat.StartRunnersOnBase);
			practiceEvent.Runners.RunnerConfigurationEnd = AggregateRunnerConfiguration(practiceAtBat.EndRunnersOnBase);
			// Null-conditional: with no earlier pitch event in the inning half, null is passed on.
			practiceEvent.Runners.PrevEventRunners = AggregateRunnerConfiguration(practiceAtBat.PreviousPitchEventInInningHalf?.EndRunnersOnBase);
			// The event's runners and the end configuration both come from EndRunnersOnBase.
			practiceEvent.Runners.EventRunners = AggregateRunnerConfiguration(practiceAtBat.EndRunnersOnBase);
			practiceEvent.Runners.EventOnDeck = AggregateOnDeck(practiceAtBat.EndOffenseLineup, practiceAtBat.BatterShift);

			return practiceEvent;
		}
		#endregion
	}
}
