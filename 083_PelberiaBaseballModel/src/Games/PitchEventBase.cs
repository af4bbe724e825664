/*
 * Models one pitch-type event inside an at-bat. It holds the pitcher, batter and catcher shifts,
 * the count, the outs, the runners at the start and end, the base runnings and the fielder
 * actions. From these it derives the event's position, errors, runners left on base, putouts and
 * assists. Its place in the at-bat is a zero-based index into AtBat.PitchEvents, so all navigation
 * assumes that index matches the list. After an edit, AutoFixNextPitchEventsAfterUpdate pushes
 * changed outs and runners forward through the rest of the inning half, then recomputes score and
 * statistics. The shift setters check team membership, except that pitcher and batter skip it in
 * batting-practice and bullpen sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Baseball.Model.CustomTagging;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.Games
{
	public abstract partial class PitchEventBase : AtBatVideoEventBase, IPitchEvent
	{
		/// <summary>
		/// Runner movements recorded for this event. CalculateEndPlayersOnBase replays them, and
		/// the auto-fix code edits them in later events through RemoveBaseRunning and
		/// AddBaseRunning.
		/// </summary>
		protected readonly List<BaseRunning> _baseRunnings = new List<BaseRunning>();
		/// <summary>
		/// Kept in handling order. CalculatePutoutsAndAssists treats the first entry as the fielder
		/// who fielded the ball and the last as the end of the play.
		/// </summary>
		private readonly List<FielderAction> _fielderActions = new List<FielderAction>();
		/// <summary>
		/// Tolerance below which a hit fall coordinate counts as zero in HasSessionHitFallPosition.
		/// </summary>
		private const double FloatingPointPrecision = 0.001;

		/// <summary>
		/// Zero-based position in AtBat.PitchEvents. NumberInAtBat exposes it plus one, and every
		/// navigation property indexes the list with it.
		/// </summary>
		private int _pitchEventIndex;

		private IGamePlayerShift _pitcherShift;
		private IGamePlayerShift _batterShift;
		private IGamePlayerShift _catcherShift;
		/// <summary>
		/// Null until first read or explicit set. After that the cached value is returned even if
		/// earlier at-bats change.
		/// </summary>
		private int? _pitchEventNumberInGame;

		/// <summary>
		/// The shift setters read AtBat.InningHalf, so the base constructor must have set AtBat
		/// before they run. A shift from the wrong team throws here, unless the game is a practice
		/// session of the types the setters exempt.
		/// </summary>
		protected PitchEventBase(AtBat atBat, int atBatEventIndex, int pitchEventIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift) : base(atBat, atBatEventIndex)
		{
			_pitchEventIndex = pitchEventIndex;
			PitcherShift = pitcherShift;
			BatterShift = batterShift;

			StartRunnersOnBase = new RunnersOnBasesCollection(this, isEndState: false);
			EndRunnersOnBase = new RunnersOnBasesCollection(this, isEndState: true);
			AdvancedRunnerTags = new AdvancedRunnerTagsCollection(this);
		}

		public int EventNum { get; set; }

		public EntityId Id { get; set; }

		public abstract PitchEventType PitchEventType { get; }

		public IScore ScoreBefore { get; } = new Score();

		public IAtBatCount CountBefore { get; } = new AtBatCount();

		public IAtBatCount CountAfter { get; } = new AtBatCount();

		public ICollection<CustomTag> CustomTags { get; } = new List<CustomTag>();

		/// <summary>
		/// Take(index) yields the events before this one. For index 2 that is the first two events;
		/// for the first event it yields nothing.
		/// </summary>
		public override IEnumerable<IPitchEvent> PreviousPitchEventsInAtBat => AtBat.PitchEvents.Take(_pitchEventIndex);

		public override IEnumerable<IPitchEvent> PreviousPitchEventsInAtBatReversed
		{
			get
			{
				// Walks from the nearest earlier event back to the first, so the most recent event
				// comes out first.
				for (var i = _pitchEventIndex - 1; i >= 0; i--)
				{
					yield return AtBat.PitchEvents[i];
				}
			}
		}

		/// <summary>
		/// Skip(index + 1) excludes this event itself, yielding only the events after it.
		/// </summary>
		public override IEnumerable<IPitchEvent> NextPitchEventsInAtBat => AtBat.PitchEvents.Skip(_pitchEventIndex + 1);

		/// <summary>
		/// The first event in the at-bat has no predecessor, so this returns null.
		/// </summary>
		public override IPitchEvent PreviousPitchEventInAtBat => _pitchEventIndex == 0 ? null : AtBat.PitchEvents[_pitchEventIndex - 1];

		/// <summary>
		/// The last event in the at-bat has no successor, so this returns null.
		/// </summary>
		public override IPitchEvent NextPitchEventInAtBat => _pitchEventIndex == AtBat.PitchEvents.Count - 1 ? null : AtBat.PitchEvents[_pitchEventIndex + 1];

		public override IEnumerable<Pitch> PreviousPitchesInAtBat => PreviousPitchEventsInAtBat.OfType<Pitch>();

		public override IEnumerable<Pitch> PreviousPitchesInAtBatReversed
		{
			get
			{
				// Same backward walk as PreviousPitchEventsInAtBatReversed, but it yields only
				// events that are Pitch instances.
				for (var i = _pitchEventIndex - 1; i >= 0; i--)
				{
					if (AtBat.PitchEvents[i] is Pitch prevPitch)
					{
						yield return prevPitch;
					}
				}
			}
		}

		public override IEnumerable<Pitch> NextPitchesInAtBat => NextPitchEventsInAtBat.OfType<Pitch>();

		/// <summary>
		/// Appends the one-based number, so the third event of an at-bat gets ".3" after the
		/// at-bat's abbreviation.
		/// </summary>
		public override string Abbreviation => $"{AtBat.Abbreviation}.{NumberInAtBat}";

		[Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.", true)]
		public override bool IsPitchEvent => true;

		public int NumberInAtBat
		{
			get => _pitchEventIndex + 1;
			// The setter converts a one-based number back to the zero-based index.
			// ValidateIntegrity uses it to repair a mismatched position.
			internal set => _pitchEventIndex = value - 1;
		}

		public InfieldDepth InfieldDepth { get; set; }

		public InfieldAlignment InfieldAlignment { get; set; }

		public OutfieldDepth OutfieldDepth { get; set; }

		public OutfieldAlignment OutfieldAlignment { get; set; }

		public HoldingRunner HoldingRunnerOn1B { get; set; }

		public DefensiveAlignmentInfield DefensiveAlignmentInfield { get; set; }

		public FieldZone FieldZone { get; set; }

		public bool IsFirstPitchEventInAtBat => _pitchEventIndex == 0;

		/// <summary>
		/// True for the final event, and also for the second-to-last event when the final event is
		/// a catcher pickoff.
		/// </summary>
		public bool IsLastPitchEventInAtBatOrBeforePOAC => IsLastPitchEventInAtBat || IsLastPitchEventInAtBatBeforePOAC;

		public bool IsLastPitchEventInAtBat => _pitchEventIndex == AtBat.PitchEvents.Count - 1;

		public bool IsLastPitchEventInAtBatBeforePOAC
		{
			get
			{
				// Only the event just before the final one can qualify. The final one must then be
				// a pickoff at base 1, 2 or 3 made by the catcher.
				if (_pitchEventIndex != AtBat.PitchEvents.Count - 2)
				{
					return false;
				}

				return AtBat.LastPitchEvent is IPickOffEvent pickOff
				       && pickOff.BaseIndex is 1 or 2 or 3
				       && pickOff.IsCatcher;
			}
		}

		public RunnersOnBasesCollection StartRunnersOnBase { get; }

		public RunnersOnBasesCollection EndRunnersOnBase { get; }

		public IReadOnlyList<FielderAction> FielderActions => _fielderActions;

		public FielderAction CatcherFielderAction { get; set; }

		public AdvancedRunnerTagsCollection AdvancedRunnerTags { get; }

		public int OutsCountBefore { get; set; }

		public int OutsCountAfter { get; set; }

		public IGamePlayerShift PitcherShift
		{
			get => _pitcherShift;
			set
			{
				// The precondition check runs before the equality short-circuit, so an invalid
				// value is rejected even when nothing would change.
				value.PreCondition();

				if (_pitcherShift == value)
				{
					return;
				}

				// In batting-practice and bullpen sessions the team check is skipped, so any shift
				// is accepted as pitcher.
				if (AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice,
					    PracticeSessionType.Bullpen))
				{
					_pitcherShift = value;
					return;
				}

				if (value.GamePlayer.GameTeam != AtBat.InningHalf.DefenseTeam)
				{
					throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.Pitcher,
						$"Cannot set an offense team player ({value}) as a pitcher.",
						nameof(value), value.ToString());
				}

				_pitcherShift = value;
			}
		}

		public IGamePlayerShift BatterShift
		{
			get => _batterShift;
			set
			{
				// Mirrors PitcherShift, except the shift must belong to the offense team.
				value.PreCondition();

				if (_batterShift == value)
				{
					return;
				}

				if (AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice,
					    PracticeSessionType.Bullpen))
				{
					_batterShift = value;
					return;
				}

				if (value.GamePlayer.GameTeam != AtBat.InningHalf.OffenseTeam)
				{
					throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.Batter,
						$"Cannot set a defense team player ({value}) as a batter.",
						nameof(value), value.ToString());
				}

				_batterShift = value;
			}
		}

		public IGamePlayerShift CatcherShift
		{
			get => _catcherShift;
			set
			{
				// Unlike pitcher and batter, the catcher may be null, which clears it. There is no
				// practice-session bypass here, so a non-null catcher must be on the defense team
				// in every session.
				if (value == null)
				{
					// ReSharper disable once ConditionIsAlwaysTrueOrFalse
					if (_catcherShift == null)
					{
						return;
					}
				}
				else
				{
					// Uses Equals rather than reference comparison to detect an unchanged value.
					if (value.Equals(_catcherShift))
					{
						return;
					}

					if (value.GamePlayer.GameTeam != AtBat.InningHalf.DefenseTeam)
					{
						throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.Catcher,
							$"Cannot set a defense team player ({value}) as a catcher.",
							nameof(value), value.ToString());
					}
				}

				_catcherShift = value;
			}
		}

		[Obsolete("Use PitcherShift instead.", true)]
		public GamePlayer Pitcher => _pitcherShift.GamePlayer;

		[Obsolete("Use BatterShift instead.", true)]
		public GamePlayer Batter => _batterShift.GamePlayer;

		[Obsolete("Use CatcherShift instead.", true)]
		public GamePlayer Catcher => _catcherShift?.GamePlayer;

		public int PitchEventNumberInGame
		{
			get
			{
				if (!_pitchEventNumberInGame.HasValue)
				{
					// Sums the pitch events of all earlier at-bats and adds this event's one-based
					// position. For example, earlier at-bats with 4 and 3 events and an index of 1
					// give 4 + 3 + 2 = 9.
					_pitchEventNumberInGame = AtBat.PreviousAtBatsInGame
						                          .Sum(ab => ab.PitchEvents.Count) +
					                          _pitchEventIndex + 1;
				}

				return _pitchEventNumberInGame.Value;
			}
			set => _pitchEventNumberInGame = value;
		}

		public int ErrorsCount
		{
			get
			{
				// The at-bat result only counts toward errors on the last event, so a result that
				// produces an error is counted once per at-bat, not once per event.
				var atBatResult = AtBatResult.None;
				if (IsLastPitchEventInAtBat)
				{
					atBatResult = AtBat.Result;
				}

				return ErrorsCalculator.GetNumOfErrors(atBatResult,
					FielderActions.Select(fa => fa.FielderErrors),
					BaseRunnings.Select(br => br.Result));
			}
		}

		public int RunnersLeftOnBase
		{
			get
			{
				// No starting runners means nobody can be left. If anyone remains at the end, that
				// count is the answer.
				if (StartRunnersOnBase.RunnersCount == 0)
				{
					return 0;
				}

				if (EndRunnersOnBase.RunnersCount > 0)
				{
					return EndRunnersOnBase.RunnersCount;
				}

				// With an empty end state, starting runners minus those who scored or were out.
				// For example, 2 starters and 1 scoring gives 1; the result is floored at 0.
				var leftOnBase = StartRunnersOnBase.RunnersCount -
				                 BaseRunnings.Count(br => br.IsOut || br.IsScore);

				if (leftOnBase <= 0)
				{
					return 0;
				}

				return leftOnBase;
			}
		}

		public Pitch GetPreviousPitchInGame(GamePlayer pitcher, bool inclusive)
		{
			if (pitcher is null)
			{
				throw new ArgumentNullException(nameof(pitcher));
			}

			// Walks the pitcher's pitches from the end of the list. It returns the first one that
			// compares at or before this event; inclusive decides whether an equal comparison,
			// this event itself, qualifies.
			foreach (var pitchInGame in pitcher.PitchesAsPitcher.Reverse())
			{
				var comparisonResult = pitchInGame.CompareTo(this);
				if (comparisonResult <= 0)
				{
					if (inclusive || comparisonResult != 0)
					{
						return pitchInGame;
					}
				}
			}

			return null;
		}

		public void UpdateScoreAndStatistics(ScoreAndStatistics scoreWithStats = null)
		{
			// Chains forward from this event. Each later event's ScoreBefore is set from the
			// ScoreAfter of the event just before it, so the order of the walk matters.
			IPitchEvent prevPitchEvent = this;
			foreach (var pitchEvent in NextPitchEventsInGame)
			{
				pitchEvent.ScoreBefore.Set(prevPitchEvent.ScoreAfter);
				prevPitchEvent = pitchEvent;
			}

			// Recomputes the inning-half score and then game statistics only after every
			// ScoreBefore in the chain is consistent.
			AtBat.InningHalf.CalculateScore();
			AtBat.InningHalf.Inning.Game.CalculateStatistics(scoreWithStats);
		}

		public void AutoFixNextPitchEventsAfterUpdate(IReadOnlyAtBatCount prevCountAfter, int prevOutsCountAfter,
			IReadOnlyDictionary<int, IReadOnlyGamePlayerShift> prevEndRunnersOnBase)
		{
			// Callers pass the count, outs and end runners captured before the edit. The outs and
			// end runners are compared with the current values to find what changed.
			prevCountAfter.PreCondition();

			var nextPitchEvent = NextPitchEventInInningHalf;
			if (nextPitchEvent != null)
			{
				// Shift in outs caused by the edit. For example, outs after going from 1 to 2
				// gives +1 for every later event in the inning half.
				var diff = OutsCountAfter - prevOutsCountAfter;

				// The immediate next event's outs-before is set directly, while the events after
				// it are only shifted. All of them have their outs-after shifted.
				nextPitchEvent.OutsCountBefore = OutsCountAfter;

				foreach (var pitchEvent in NextPitchEventsInInningHalf)
				{
					if (pitchEvent != nextPitchEvent)
					{
						pitchEvent.OutsCountBefore += diff;
					}

					pitchEvent.OutsCountAfter += diff;
				}

				// Order matters. Runners no longer on base are cleared first, then this event's
				// end runners seed the next event's start, then the remaining runner moves are
				// reconciled.
				ClearNextPitchEventsBaseRunners(prevEndRunnersOnBase);
				EndRunnersOnBase.CopyTo(nextPitchEvent.StartRunnersOnBase);
				AutoFixNextPitchEventsBaseRunners(prevEndRunnersOnBase);
			}

			UpdateScoreAndStatistics();
		}

		public void CalculateEndPlayersOnBase()
		{
			// Starts from a copy of the start runners, then applies each base running on top.
			StartRunnersOnBase.CopyTo(EndRunnersOnBase, false);

			// Sorted by destination descending, with home (0) treated as 4, so lead runners move
			// first. With 1→2 and 2→3, ascending order would fill second and then clear it when
			// the 2→3 runner leaves.
			foreach (var runningResult in _baseRunnings.OrderByDescending(r => r.ToBase == 0 ? 4 : r.ToBase))
			{
				if (runningResult.FromBase > 0)
				{
					// FromBase 0 is the batter, who held no base, so there is nothing to clear.
					EndRunnersOnBase[runningResult.FromBase] = null;
				}

				// ToBase 0 leaves the runner off the bases entirely.
				if (runningResult.ToBase > 0)
				{
					EndRunnersOnBase[runningResult.ToBase] = runningResult.PlayerShift;
				}
			}
		}

		public double SessionExitVelocity { get; set; }

		public double SessionHitFallPositionX { get; set; }

		public double SessionHitFallPositionY { get; set; }

		public HitTrajectory SessionHitTrajectory { get; set; }

		public HitTrajectory SessionHitTrajectoryAuto { get; set; }

		/// <summary>
		/// True when either coordinate is more than 0.001 from zero, so an unset (0, 0) position
		/// reads as absent.
		/// </summary>
		public bool HasSessionHitFallPosition =>
			Math.Abs(SessionHitFallPositionX) > FloatingPointPrecision ||
			Math.Abs(SessionHitFallPositionY) > FloatingPointPrecision;

		/// <summary>
		/// Swaps oldPlayer for newPlayerShift on the side named by the flags. isPitcherReplaced is
		/// set only when the pitcher actually becomes a different player.
		/// </summary>
		internal void ReplacePlayer(GamePlayer oldPlayer, IGamePlayerShift newPlayerShift,
			bool offence, bool defence, out bool isPitcherReplaced)
		{
			isPitcherReplaced = false;

			if (defence && newPlayerShift.GameTeamType == AtBat.InningHalf.DefenseTeam.GameTeamType)
			{
				// The new shift becomes the pitcher when it is listed at pitcher, or when the old
				// player was the pitcher.
				if (newPlayerShift.Position == FieldPosition.Pitcher ||
				    ReferenceEquals(oldPlayer, _pitcherShift?.GamePlayer))
				{
					if (!ReferenceEquals(newPlayerShift.GamePlayer, _pitcherShift?.GamePlayer))
					{
						isPitcherReplaced = true;
					}

					PitcherShift = newPlayerShift;
				}

				if (newPlayerShift.Position == FieldPosition.Catcher ||
				    ReferenceEquals(oldPlayer, _catcherShift?.GamePlayer))
				{
					CatcherShift = newPlayerShift;
				}

				// A fielder action is redirected when it belonged to the old player or to the same
				// field position as the new shift.
				for (var i = 0; i < _fielderActions.Count; i++)
				{
					if (ReferenceEquals(_fielderActions[i].FielderShift.GamePlayer, oldPlayer) ||
					    _fielderActions[i].FielderShift.Position == newPlayerShift.Position)
					{
						_fielderActions[i].FielderShift = newPlayerShift;
					}
				}
			}

			if (offence && newPlayerShift.GameTeamType == AtBat.InningHalf.OffenseTeam.GameTeamType)
			{
				// On offense, the batter, both runner states and every base running of the old
				// player are switched to the new shift.
				if (ReferenceEquals(_batterShift.GamePlayer, oldPlayer))
				{
					BatterShift = newPlayerShift;
				}

				StartRunnersOnBase.ReplacePlayer(oldPlayer, newPlayerShift);
				EndRunnersOnBase.ReplacePlayer(oldPlayer, newPlayerShift);

				foreach (var runner in BaseRunnings)
				{
					if (ReferenceEquals(runner.Player, oldPlayer))
					{
						runner.PlayerShift = newPlayerShift;
					}
				}
			}
		}

		/// <summary>
		/// Rejects non-defense fielders. With addToFielderActions false, the action is created and
		/// returned but not stored.
		/// </summary>
		public FielderAction AddFielderAction(IGamePlayerShift fielderShift, bool addToFielderActions = true)
		{
			fielderShift.PreCondition();

			if (fielderShift.GamePlayer.GameTeam != AtBat.InningHalf.DefenseTeam)
			{
				throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.Fielder,
					$"Cannot set a offense team player ({fielderShift.Player}) as a fielder.",
					nameof(fielderShift), fielderShift.Player.ToString());
			}

			var fielderAction = new FielderAction(fielderShift);
			if (addToFielderActions)
			{
				_fielderActions.Add(fielderAction);
			}

			return fielderAction;
		}

		private void SetFielderActions(IEnumerable<FielderAction> fielders)
		{
			fielders.PreCondition();

			// Replaces the whole list rather than merging into it.
			_fielderActions.Clear();
			_fielderActions.AddRange(fielders);
		}

		/// <summary>
		/// Every entry is resolved against the defense lineup before this event, first by bat order
		/// and then by player. The list is only swapped at the end, so an exception partway leaves
		/// the existing actions untouched.
		/// </summary>
		public void SetFielderActions(IEnumerable<IFielderAction> fielders)
		{
			fielders.PreCondition();

			var fielderActions = new List<FielderAction>();

			foreach (var fielderShiftInfo in fielders)
			{
				if (fielderShiftInfo.FielderShift.GameTeamType !=
				    AtBat.InningHalf.DefenseTeam.GameTeamType)
				{
					throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.Fielder,
						$"Cannot set a offense team player ({fielderShiftInfo.FielderShift}) as a fielder.",
						nameof(fielders), fielderShiftInfo.FielderShift.ToString());
				}

				var fielder = DefenseLineupBefore[fielderShiftInfo.FielderShift.BatOrder];
				if (fielder == null)
				{
					fielder = DefenseLineupBefore.FirstOrDefault(sh => sh.Player.Equals(fielderShiftInfo.FielderShift.Player));
				}

				if (fielder == null)
				{
#pragma warning disable CA1303 // Do not pass literals as localized parameters
					throw new ArgumentException(
						$"Cannot find {fielderShiftInfo.FielderShift} in {AtBat.InningHalf.Inning.Game[fielderShiftInfo.FielderShift.GameTeamType].Team} lineup.",
						nameof(fielders));
#pragma warning restore CA1303 // Do not pass literals as localized parameters
				}

				fielderActions.Add(new FielderAction(fielder, fielderShiftInfo));
			}

			SetFielderActions(fielderActions);
		}

		public void CalculatePutoutsAndAssists()
		{
			foreach (var fa in FielderActions)
			{
				// Touch attributes are reset on each run, so repeated calls recompute rather than
				// accumulate.
				fa.TouchAttributes = TouchAttributes.None;
			}

			// Only Pitch and PickOff events get putouts and assists; other event types keep the
			// cleared attributes.
			if (PitchEventType != PitchEventType.Pitch && PitchEventType != PitchEventType.PickOff)
			{
				return;
			}

			var outsCount = OutsCountAfter - OutsCountBefore;
			var outsAwarded = 0;
			// The out difference is clamped to 0..3. For example, outs going from 1 to 5 are
			// treated as 3.
			if (outsCount > 3)
			{
				outsCount = 3;
			}
			else if (outsCount < 0)
			{
				outsCount = 0;
			}

			var fieldersExist = FielderActions.Any();

			if (outsCount == 0 && !fieldersExist && CatcherFielderAction == null)
			{
				return;
			}

			// A strikeout with no recorded fielders credits the putout to the catcher listed in
			// the defense lineup.
			if (AtBat.Result == AtBatResult.Strikeout && !fieldersExist)
			{
				var catcher = DefenseLineupBefore[FieldPosition.Catcher].FirstOrDefault();
				CatcherFielderAction = new FielderAction(catcher) { TouchAttributes = TouchAttributes.Putout };

				return;
			}

			// Zero outs with a leftover catcher action removes it, since there is no putout to
			// credit.
			if (outsCount == 0 && CatcherFielderAction != null)
			{
				CatcherFielderAction = null;
				return;
			}

			CatcherFielderAction = null;

			// A lone fielder without a receive error takes every out. For example, two outs give
			// that fielder DoublePutout.
			if (outsCount > 0 && FielderActions.Count == 1 &&
			    !FielderActions[0].FielderErrors.HasFlag(FieldingErrors.Receive))
			{
				if (outsCount == 1)
				{
					FielderActions[0].TouchAttributes = FielderActions[0].TouchAttributes
						.AwardPutout(outsCount, ref outsAwarded);
				}
				else if (outsCount == 2)
				{
					FielderActions[0].TouchAttributes = TouchAttributes.DoublePutout;
				}
				else
				{
					FielderActions[0].TouchAttributes = TouchAttributes.TriplePutout;
				}

				return;
			}

			var numOfFieldActions = FielderActions.Count;
			// assume the first fielder fielded the ball first
			var previousThrowToBase = 0;
			var fieldCounter = 0;
			var anyErrorExists = FielderActions.Any(fa => fa.FielderErrors != 0);
			var assisted = new List<int>();
			// With few fielders on a double or triple play, each fielder is pre-awarded a putout.
			// outsAwarded is passed by ref, so the loop below sees those awards.
			if (AtBat.Result.IsDoublePlay() && FielderActions.Count <= 2 ||
			    AtBat.Result.IsTriplePlay() && FielderActions.Count <= 3)
			{
				// DP and TP need reverse putout order
				foreach (var fielder in FielderActions)
				{
					fielder.TouchAttributes = fielder.TouchAttributes.AwardPutout(outsCount, ref outsAwarded);
				}
			}

			foreach (var fielder in FielderActions)
			{
				fieldCounter++;
				// A fielder counts as having thrown when there is no throw error and either the
				// throw type is known or the throw base lies between 1 and Home.
				var isThrown =
					(!fielder.FielderErrors.HasFlag(FieldingErrors.Throw)) &&
					(fielder.ThrowTypes != ThrowType.Unknown ||
					 ((fielder.ThrowToBase > 0) &&
					  (fielder.ThrowToBase <= (int)RunnerLocation.Home)));
				if (outsCount > 0)
				{
					// If outs remain unawarded when the last fielder is reached, that fielder
					// takes one. On a short triple play where the last fielder already has a
					// putout, the first fielder gets it instead.
					if (fieldCounter == numOfFieldActions && outsAwarded < outsCount)
					{
						if (AtBat.Result.IsTriplePlay() && FielderActions.Count < 3 &&
						    fielder.TouchAttributes.HasFlag(TouchAttributes.Putout))
						{
							var firstFielder = FielderActions.First();
							firstFielder.TouchAttributes = firstFielder.TouchAttributes
								.AwardPutout(outsCount, ref outsAwarded);
						}
						else
						{
							fielder.TouchAttributes = fielder.TouchAttributes
								.AwardPutout(outsCount, ref outsAwarded);
						}
					}
					else if (previousThrowToBase > 0)
					{
						// Home is mapped to 0 to match BaseRunning.ToBase, which stores an out at
						// home as 0.
						if (previousThrowToBase == (int)RunnerLocation.Home)
						{
							previousThrowToBase = 0;
						}

						// The receiving fielder earns a putout when some runner was out at the
						// base the previous fielder threw to.
						if (BaseRunnings.Any(br => br.Result.IsOut() && br.ToBase == previousThrowToBase))
						{
							fielder.TouchAttributes = fielder.TouchAttributes
								.AwardPutout(outsCount, ref outsAwarded);
						}
					}
					else if (fielder.TaggedType != TaggedType.None)
					{
						fielder.TouchAttributes = fielder.TouchAttributes
							.AwardPutout(outsCount, ref outsAwarded);
					}

					// only if the fielder did not receive error but rather threw the ball award assist
					if (isThrown && fieldCounter < numOfFieldActions &&
					    !assisted.Contains(fielder.FielderShift.BatOrder))
					{
						fielder.TouchAttributes |= TouchAttributes.Assist;
						assisted.Add(fielder.FielderShift.BatOrder);
					}
				}
				else
				{
					// in case of error and throw without putout
					if (isThrown && anyErrorExists && !assisted.Contains(fielder.FielderShift.BatOrder))
					{
						fielder.TouchAttributes = TouchAttributes.Assist;
						assisted.Add(fielder.FielderShift.BatOrder);
					}
				}

				// Remembered so the next fielder can be checked as the receiver of this throw.
				previousThrowToBase = fielder.ThrowToBase;
			}
		}

		public virtual void CalculatePickOffEventCount(bool isCatcherPickOffAttempt)
		{
			var prevPitch = PreviousPitchInAtBat;
			if (prevPitch == null)
			{
				return;
			}

			// A catcher pickoff takes the previous pitch's count before; any other pickoff takes
			// its count after. The count after always matches the previous pitch, since a pickoff
			// does not change it.
			if (isCatcherPickOffAttempt)
			{
				CountBefore.Balls = prevPitch.CountBefore.Balls;
				CountBefore.Strikes = prevPitch.CountBefore.Strikes;
			}
			else
			{
				CountBefore.Balls = prevPitch.CountAfter.Balls;
				CountBefore.Strikes = prevPitch.CountAfter.Strikes;
			}

			CountAfter.Balls = prevPitch.CountAfter.Balls;
			CountAfter.Strikes = prevPitch.CountAfter.Strikes;
		}

		public virtual BaseRunning AddBaseRunning(IGamePlayerShift playerShift, int startBase, int endBase,
			BaseRunningType result)
		{
			playerShift.PreCondition();

			// None is rejected so that every stored running has a real outcome.
			if (result == BaseRunningType.None)
			{
				throw new ArgumentOutOfRangeException(nameof(result), result, $"Value cannot be {result}.");
			}

			if (startBase < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(startBase), startBase, "Value cannot be negative.");
			}

			if (endBase < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(endBase), endBase, "Value cannot be negative.");
			}

			// A backward move is rejected unless the runner leaves the bases (endBase 0) or it is
			// a pickoff. For example, 2→1 throws but 2→0 is allowed.
			if (endBase > 0 && startBase > endBase && result != BaseRunningType.PickOff)
			{
				throw new InvalidOperationException(
					$"Start base {startBase} must be grater than the end base {endBase} for run result {result}.");
			}

			BaseRunning running = new BaseRunning(this, playerShift, startBase, endBase, result);

			_baseRunnings.Add(running);

			return running;
		}

		protected void RemoveBaseRunning(BaseRunning running) => _baseRunnings.Remove(running);

		public virtual void ClearBaseRunnings() => _baseRunnings.Clear();

		#region Auto-fix when updating

		private void ClearNextPitchEventsBaseRunners(
			IReadOnlyDictionary<int, IReadOnlyGamePlayerShift> prevEndRunnersOnBase)
		{
			// Gathers players who started on a base but are not on one at the end, and those who
			// scored or were out.
			var runnersNoLongerOnBase = new HashSet<GamePlayer>();

			// Remove runners to nullify before updating next pitch events base runners
			runnersNoLongerOnBase.AddRange(
				StartRunnersOnBase.Bases.Select(b => StartRunnersOnBase[b].GamePlayer)
					.Where(gp => !EndRunnersOnBase.HasRunner(gp)));

			runnersNoLongerOnBase.AddRange(
				BaseRunnings.Where(br => br.IsScore || br.IsOut).Select(br => br.PlayerShift.GamePlayer));

			// ReSharper disable once PossibleUnintendedReferenceComparison
			if (prevEndRunnersOnBase.Values.Any(sh => sh != null && sh.GamePlayer == _batterShift.GamePlayer) &&
			    !EndRunnersOnBase.HasRunner(_batterShift.GamePlayer))
			{
				runnersNoLongerOnBase.Add(_batterShift.GamePlayer);
			}

			ClearNextPitchEventsBaseRunners(runnersNoLongerOnBase);
		}

		private void ClearNextPitchEventsBaseRunners(GamePlayer runner)
		{
			ICollection<GamePlayer> runnersNoLongerOnBase = new List<GamePlayer> { runner };

			ClearNextPitchEventsBaseRunners(runnersNoLongerOnBase);
		}

		private void ClearNextPitchEventsBaseRunners(ICollection<GamePlayer> runnersNoLongerOnBase)
		{
			if (!runnersNoLongerOnBase.Any())
			{
				return;
			}

			// ReSharper disable once ForeachCanBeConvertedToQueryUsingAnotherGetEnumerator
			foreach (var nextPitchEvent in NextPitchEventsInInningHalf)
			{
				// Assumes every later event derives from this class.
				var pitchEvent = (PitchEventBase)nextPitchEvent;
				// A removed player who bats again in a later at-bat is dropped from the set. His
				// appearances from that point on are then kept as genuine.
				if (runnersNoLongerOnBase.Contains(pitchEvent.BatterShift.GamePlayer) &&
				    pitchEvent.AtBat != AtBat)
				{
					runnersNoLongerOnBase.Remove(pitchEvent.BatterShift.GamePlayer);
				}

				// Matching bases are collected into arrays before being cleared, so the
				// collections are not changed while they are being enumerated.
				var startBasesEqual = pitchEvent.StartRunnersOnBase.Bases
					.Where(b => runnersNoLongerOnBase.Contains(pitchEvent.StartRunnersOnBase[b].GamePlayer))
					.ToArray();
				foreach (var b in startBasesEqual)
				{
					pitchEvent.StartRunnersOnBase[b] = null;
				}

				var endBasesEqual = pitchEvent.EndRunnersOnBase.Bases
					.Where(b => runnersNoLongerOnBase.Contains(pitchEvent.EndRunnersOnBase[b].GamePlayer))
					.ToArray();
				foreach (var b in endBasesEqual)
				{
					pitchEvent.EndRunnersOnBase[b] = null;
				}

				var runningsEqual = pitchEvent.BaseRunnings
					.Where(br => runnersNoLongerOnBase.Contains(br.Player))
					.ToArray();
				foreach (var br in runningsEqual)
				{
					pitchEvent.RemoveBaseRunning(br);
				}
			}
		}

		private void AutoFixNextPitchEventsBaseRunners(
			IReadOnlyDictionary<int, IReadOnlyGamePlayerShift> prevEndRunnersOnBase)
		{
			var nextPitchEvents = NextPitchEventsInInningHalf.ToArray();
			if (nextPitchEvents.Length == 0)
			{
				return;
			}

			// Maps each current end base to that runner's earlier end base, or null if he was not
			// on base before. Only runners whose base changed are kept.
			var prevBasesOfEqualEndRunners = new Dictionary<int, int?>();
			foreach (var endBase in EndRunnersOnBase.Bases)
			{
				var runner = EndRunnersOnBase[endBase];
				var prevBase = prevEndRunnersOnBase
					. Where(p => p.Value != null && p.Value.GamePlayer == runner.GamePlayer)
					.Select(p => p.Key)
					.Cast<int?>()
					.FirstOrDefault();
				if (endBase != prevBase)
				{
					prevBasesOfEqualEndRunners.Add(endBase, prevBase);
				}
			}

			if (prevBasesOfEqualEndRunners.Count == 0)
			{
				return;
			}

			var clearedNextPitchEvents = false;
			for (var i = 0; i < nextPitchEvents.Length; i++)
			{
				var nextPitchEvent = (PitchEventBase)nextPitchEvents[i];

				if (i == 0)
				{
					// Each later event's start runners are refreshed from its predecessor's end
					// runners; the first uses this event's end runners.
					EndRunnersOnBase.CopyTo(nextPitchEvent.StartRunnersOnBase);
				}
				else
				{
					nextPitchEvents[i - 1].EndRunnersOnBase.CopyTo(nextPitchEvent.StartRunnersOnBase);
				}

				// True when every changed runner now stands at or behind his earlier base, or is
				// newly on. This decides whether entries are processed from the lowest or the
				// highest base.
				var allNewStartBasesAreValid = prevBasesOfEqualEndRunners.All(
					c => !c.Value.HasValue || c.Key <= c.Value.Value);

				var orderedEntries = allNewStartBasesAreValid
					? prevBasesOfEqualEndRunners.OrderBy(x => x.Key)
					: prevBasesOfEqualEndRunners.OrderByDescending(x => x.Key);

				foreach (var entry in orderedEntries.ToArray())
				{
					var endBase = entry.Key;
					var runner = EndRunnersOnBase[endBase];
					// remove replaced player when making changes
					runner = nextPitchEvent.OffenseLineupBefore[runner.BatOrder] ?? runner;

					// calculate start base after update
					var startBase = (runner.GamePlayer == nextPitchEvent.BatterShift.GamePlayer &&
					                 !(nextPitchEvent is IPickOffEvent pickOff && pickOff.IsCatcher))
						? 0
						: nextPitchEvent.StartRunnersOnBase.FindRunnerBase(runner.GamePlayer);

					// Null means the runner is not on base in that event. Processing stops here
					// and no further events are walked.
					if (startBase == null)
					{
						// runner previously reached base is yet to reach the base
						clearedNextPitchEvents = true;
						break;
					}

					var baseRunning = nextPitchEvent.BaseRunnings.FirstOrDefault(br =>
						br.PlayerShift.BatOrder == runner.BatOrder);

					var isScoringChange = baseRunning != null &&
					                      baseRunning.IsScore &&
					                      baseRunning.ToBase == 0;

					var startBaseAfterUpdate = startBase.Value;
					var numOfBasesAdvanced = baseRunning != null
						? baseRunning.CalculateNumOfBasesAdvanced()
						: 0;
					var runnerResult = BaseRunningType.None;

					// A balk moves the runner up one base; a runner on third goes to 0.
					if (nextPitchEvent is Balk)
					{
						runnerResult = BaseRunningType.Balk;
						if (startBaseAfterUpdate == 3)
						{
							startBaseAfterUpdate = 0;
						}
						else
						{
							startBaseAfterUpdate++;
						}
					}
					else if (nextPitchEvent.IsLastPitchEventInAtBat)
					{
						runnerResult = nextPitchEvent.AtBat.Result.GetAdvanceRunningType();
						if (nextPitchEvent.AtBat.Result.IsHomeRun())
						{
							startBaseAfterUpdate = (int)RunnerLocation.Home;
						}
					}

					// For a runner still on base, the new base is raised to at least the next
					// batter's end base when the batter has one.
					if (startBaseAfterUpdate > 0)
					{
						var startEndBase = nextPitchEvent.EndRunnersOnBase.FindRunnerBase(nextPitchEvent.BatterShift.GamePlayer);
						if (startBaseAfterUpdate < startEndBase)
						{
							startBaseAfterUpdate = startEndBase.Value;
						}
						
						// Scans bases upward from the candidate and takes the first that is empty
						// or already holds this runner; FirstOrDefault gives 0 if none qualifies.
						// For example, a candidate of 2 with second occupied and third empty gives
						// 3.
						startBaseAfterUpdate = Enumerable.Range((int)RunnerLocation.FirstBase, (int)RunnerLocation.ThirdBase)
							.Skip(startBaseAfterUpdate - 1)
							.Select(b => new
							{
								Base = b,
								Player = nextPitchEvent.EndRunnersOnBase[b]
							})
							.Where(t => t.Player == null || t.Player.GamePlayer == runner.GamePlayer)
							.Select(t => t.Base)
							.FirstOrDefault();

						// A scoring run is forced back to 0 when entries are processed highest
						// first.
						if (isScoringChange && startBaseAfterUpdate > 0 && !allNewStartBasesAreValid)
						{
							startBaseAfterUpdate = 0;
						}

						// The base running's own advance wins when it goes further. For example,
						// start 1 plus 2 bases gives 3, replacing a candidate of 2; reaching Home
						// maps to Batting.
						var startBaseAfterUpdateWithBasesAdvanced = startBase.Value + numOfBasesAdvanced;
						startBaseAfterUpdate = startBaseAfterUpdate == 0
							? 0
							: startBaseAfterUpdate < startBaseAfterUpdateWithBasesAdvanced
								? startBaseAfterUpdateWithBasesAdvanced >= (int)RunnerLocation.Home ? (int)RunnerLocation.Batting : startBaseAfterUpdateWithBasesAdvanced
								: startBaseAfterUpdate;

						// The runner already stands there in that event's end state, so nothing
						// changes.
						if (ReferenceEquals(nextPitchEvent.EndRunnersOnBase[startBaseAfterUpdate]?.GamePlayer, runner.GamePlayer))
						{
							continue;
						}
					}

					// For a non-advancing result the runner is only relocated on the end bases.
					// Otherwise a base running is created, or an existing one is retargeted while
					// keeping an advancing result it already had.
					if (!runnerResult.IsAdvance())
					{
						nextPitchEvent.EndRunnersOnBase.RemoveRunner(runner.GamePlayer);
						nextPitchEvent.EndRunnersOnBase[startBaseAfterUpdate] = runner;
					}
					else
					{
						if (baseRunning == null)
						{
							nextPitchEvent.AddBaseRunning(runner, startBase.Value, startBaseAfterUpdate, runnerResult);
						}
						else
						{
							baseRunning.FromBase = startBase.Value;
							baseRunning.ToBase = startBaseAfterUpdate;

							if (!baseRunning.Result.IsAdvance())
							{
								baseRunning.Result = runnerResult;
							}
						}

						nextPitchEvent.EndRunnersOnBase.RemoveRunner(runner.GamePlayer);
						// Reaching 0 takes the runner out of all events after that one. When no
						// changed runners remain, the walk stops after this event.
						if (startBaseAfterUpdate == 0)
						{
							nextPitchEvent.ClearNextPitchEventsBaseRunners(runner.GamePlayer);
							prevBasesOfEqualEndRunners.Remove(endBase);
							if (prevBasesOfEqualEndRunners.Count == 0)
							{
								// all equal end/start bases have been cleared so break the loop
								clearedNextPitchEvents = true;
							}
						}
						else
						{
							nextPitchEvent.EndRunnersOnBase[startBaseAfterUpdate] = runner;
						}
					}
				}

				// Recounts RBI for that event's at-bat. Only Pitch events that award RBI count
				// runs scored on an RBI-allowing result.
				nextPitchEvent.AtBat.RunsBattedIn = 0;
				foreach (var baseRunning in nextPitchEvent.BaseRunnings)
				{
					if (nextPitchEvent is Pitch pitch && baseRunning.ToBase == 0 && baseRunning.IsScore && pitch.ShouldAwardRbi() &&
					    baseRunning.Result.AllowsRBI())
					{
						nextPitchEvent.AtBat.RunsBattedIn++;
					}
				}

				if (clearedNextPitchEvents)
				{
					break;
				}
			}
		}

		#endregion

		#region Validation

		internal override IEnumerable<string> ValidateIntegrity(int pitchEventNumberInGame,
			Dictionary<GamePlayer, int> pitchCountByPitcher)
		{
			var errors = base.ValidateIntegrity(pitchEventNumberInGame, pitchCountByPitcher).ToList();

			// Checks that the one-based number lies within the at-bat's list and points back to
			// this event.
			if (NumberInAtBat < 1)
			{
				errors.Add($"{this}  {nameof(NumberInAtBat)} is {NumberInAtBat}.");
			}
			else if (NumberInAtBat > AtBat.PitchEvents.Count)
			{
				errors.Add($"{this} {nameof(NumberInAtBat)} {NumberInAtBat} >= {AtBat} {nameof(AtBat.PitchEvents)}.Count = {AtBat.PitchEvents.Count}.");
			}
			else if (AtBat.PitchEvents[NumberInAtBat - 1] != this)
			{
				errors.Add($"{this} {nameof(NumberInAtBat)} = {NumberInAtBat} but {AtBat} {nameof(AtBat.PitchEvents)}[{NumberInAtBat - 1}] = {AtBat.PitchEvents[NumberInAtBat - 1]}.");
			}

			if (errors.Count > 0)
			{
				// Any error at this stage, including those returned by the base class, resets the
				// number from the event's actual position in the list.
				NumberInAtBat = AtBat.PitchEvents.IndexOf(this) + 1;
			}

			// Reading PitchEventNumberInGame may compute and cache it before the comparison.
			if (PitchEventNumberInGame != pitchEventNumberInGame)
			{
				errors.Add($"{this} {nameof(PitchEventNumberInGame)} = {PitchEventNumberInGame} but correct value is {pitchEventNumberInGame}");
			}

			var scoreBeforeError = ValidateScore();
			if (!string.IsNullOrWhiteSpace(scoreBeforeError))
			{
				errors.Add(scoreBeforeError);
			}

			return errors;
		}

		/// <summary>
		/// Both reports and repairs. On a mismatch it returns the message and overwrites
		/// ScoreBefore with the previous event's ScoreAfter; the first event in the game is never
		/// checked.
		/// </summary>
		private string ValidateScore()
		{
			if (PreviousEventInGame == null)
			{
				return null;
			}

			if (PreviousEventInGame.ScoreAfter.Equals(ScoreBefore))
			{
				return null;
			}

			var error = $"{this} Score Before was {ScoreBefore}, but previous event in game Score After is {PreviousEventInGame.ScoreAfter}.";

			ScoreBefore.Set(PreviousEventInGame.ScoreAfter);

			return error;
		}

		#endregion

		#region IReadOnlyPitchEvent

		protected override IReadOnlyAtBatCount GetCountBefore() => CountBefore;

		protected override IReadOnlyAtBatCount GetCountAfter() => CountAfter;

		protected override IGamePlayerShift GetPitcherShift() => _pitcherShift;

		protected override IGamePlayerShift GetBatterShift() => _batterShift;

		protected override IGamePlayerShift GetCatcherShift() => _catcherShift;

		protected override int GetOutsBefore() => OutsCountBefore;

		protected override int GetOutsAfter() => OutsCountAfter;

		protected override IReadOnlyRunnersOnBases GetStartRunnersOnBase() => StartRunnersOnBase;

		protected override IReadOnlyRunnersOnBases GetEndRunnersOnBase() => EndRunnersOnBase;

		/// <summary>
		/// Exposes the live list, so later changes to it are visible through the read-only view.
		/// </summary>
		protected override IReadOnlyCollection<BaseRunning> GetBaseRunnings() => this._baseRunnings;

		protected override Hand GetPitchHand() => PitchHand;

		protected override Hand GetBatHand() => BatHand;

		protected override IReadOnlyScore GetScoreBefore() => ScoreBefore;

		#endregion

		#region IReadOnlyPitchEvent

		/// <summary>
		/// Both overloads delegate to the shared comparer that GetPreviousPitchInGame relies on to
		/// order pitches.
		/// </summary>
		public int CompareTo(IReadOnlyPitchEvent other)
		{
			return AtBatEventBase.Comparer.Compare(this, other);
		}

		#endregion

		#region IComparable

		public int CompareTo(IPitchEvent other)
		{
			return AtBatEventBase.Comparer.Compare(this, other);
		}

		#endregion
	}
}
