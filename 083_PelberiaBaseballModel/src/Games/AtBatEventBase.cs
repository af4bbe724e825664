/*
 * Provides the shared behavior of every event inside a baseball at-bat: where it sits, how to
 * reach neighboring events and pitches, and state it derives from earlier events, such as count,
 * outs, runners, score, batter and pitcher. Each event stores only its owning AtBat and its index
 * in AtBat.Events, and almost every other member is recomputed on each access by walking that
 * structure, so the stored index must match the event's real slot. Derived state chains backward:
 * counts, outs, runners and score are read from the closest earlier event or pitch event.
 * Subclasses override the protected Get methods to change that state within their own event. Edits
 * such as lineup changes, replacement by another event kind and removal are handed to the AtBat
 * and team objects.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
	public abstract partial class AtBatEventBase : ReactiveObject, IAtBatEvent
	{
		/// <summary>
		/// Shared empty list that the default GetBaseRunnings returns, so an event without base
		/// running yields an empty collection rather than null.
		/// </summary>
		private static readonly IReadOnlyCollection<BaseRunning> EmptyBaseRunnings = new List<BaseRunning>();

		public IEventAnnotation Annotation { get; } = new EventAnnotation();

		/// <summary>
		/// Orders events first by their at-bat and then by position inside it; both CompareTo
		/// overloads go through this single instance.
		/// </summary>
		public static readonly IComparer<IReadOnlyAtBatEvent> Comparer = new AtBatEventComparer();

		protected AtBatEventBase(AtBat atBat, int atBatEventIndex)
		{
			AtBat = atBat;
			AtBatEventIndex = atBatEventIndex;
			AdvancedTags = new AtBatEventAdvancedTags(this);
		}

		public IAdvancedTags AdvancedTags { get; }

		public bool IsAutomaticallyCreated { get; set; }

		public AtBat AtBat { get; internal set; }

		public int AtBatEventIndex { get; internal set; }

		public DateTime Utc { get; set; }

		/// <summary>
		/// Appends the 1-based event index to the at-bat's abbreviation, so the event at index 2 of
		/// an at-bat abbreviated A reads A.E3.
		/// </summary>
		public virtual string Abbreviation => $"{AtBat.Abbreviation}.E{AtBatEventIndex + 1}";
		public abstract string ShortAbbreviation { get; }

		/// <summary>
		/// Each of these flags compares this instance with the boundary event held by the game,
		/// inning, half or at-bat, so it is true only for that exact object.
		/// </summary>
		public bool IsFirstEventInGame => this == AtBat.InningHalf.Inning.Game.FirstEvent;

		public bool IsLastEventInGame => this == AtBat.InningHalf.Inning.Game.LastEvent;

		public bool IsFirstEventInInning => this == AtBat.InningHalf.Inning.FirstEvent;

		public bool IsLastEventInInning => this == AtBat.InningHalf.Inning.LastEvent;

		public bool IsFirstEventInInningHalf => this == AtBat.InningHalf.FirstEvent;

		public bool IsLastEventInInningHalf => this == AtBat.InningHalf.LastEvent;

		public bool IsFirstEventInAtBat => this == AtBat.FirstEvent;

		public bool IsLastEventInAtBat => this == AtBat.LastEvent;

		public abstract AtBatEventType AtBatEventType { get; }

		public SourceInfo SourceInfo { get; set; }

		public string ExternalIdMlbam { get; set; }

		public IEnumerable<string> PitchComAwayTeam { get; set; }

		public IEnumerable<string> PitchComHomeTeam { get; set; }

		public Hand PitchHand { get; set; }

		public Hand BatHand { get; set; }

		public string PracticeSessionGroupId { get; set; }

		public IReadOnlyAtBatCount CountBefore => GetCountBefore();

		public IReadOnlyAtBatCount CountAfter => GetCountAfter();

		public int OutsCountBefore => GetOutsBefore();

		/// <summary>
		/// Outs made by this event itself; zero unless a subclass makes GetOutsAfter differ from
		/// GetOutsBefore.
		/// </summary>
		public int OutsCountInEvent => OutsCountAfter - OutsCountBefore;

		public int OutsCountAfter => GetOutsAfter();

		public IGamePlayerShift PitcherShift => GetPitcherShift();

		public IGamePlayerShift BatterShift => GetBatterShift();

		public IGamePlayerShift CatcherShift => GetCatcherShift();

		public IReadOnlyRunnersOnBases StartRunnersOnBase => GetStartRunnersOnBase();

		public IReadOnlyRunnersOnBases EndRunnersOnBase => GetEndRunnersOnBase();

		public IReadOnlyScore ScoreBefore => GetScoreBefore();

		public IReadOnlyScore ScoreAfter
		{
			get
			{
				// A new Score is built from the earlier values, so adding runs here never changes
				// the object returned by ScoreBefore.
				var result = new Score(ScoreBefore.Away, ScoreBefore.Home);
				var runsCount = BaseRunnings.Count(br => br.IsScore);

				// Runs go to the batting side, away in a top half and home in a bottom half; for
				// example, 2–1 before, a top half and two scoring runnings give 4–1. Any other
				// Kind leaves the score as it was.
				switch (AtBat.InningHalf.Kind)
				{
					case InningHalfKind.Top:
						result.Away += runsCount;
						break;
					case InningHalfKind.Bottom:
						result.Home += runsCount;
						break;
				}

				return result;
			}
		}

		public IReadOnlyCollection<BaseRunning> BaseRunnings => GetBaseRunnings();

		/// <summary>
		/// Lineups are chosen by the team type of the half's offense or defense, so the two teams
		/// trade sides between top and bottom halves.
		/// </summary>
		public IGameTeamLineup OffenseLineupBefore => GetLineupBefore(AtBat.InningHalf.OffenseTeam.GameTeamType);

		public IGameTeamLineup DefenseLineupBefore => GetLineupBefore(AtBat.InningHalf.DefenseTeam.GameTeamType);

		public IGameTeamLineup OffenseLineupAfter => GetLineupAfter(AtBat.InningHalf.OffenseTeam.GameTeamType);

		public IGameTeamLineup DefenseLineupAfter => GetLineupAfter(AtBat.InningHalf.DefenseTeam.GameTeamType);

		/// <summary>
		/// Forward order: all events of earlier at-bats in the game, then the events before this
		/// one in its own at-bat. Like the other navigation members, it is a lazy query that is
		/// evaluated again on each enumeration.
		/// </summary>
		public IEnumerable<IAtBatEvent> PreviousEventsInGame => AtBat.PreviousAtBatsInGame.SelectMany(ab => ab.Events).Concat(PreviousEventsInAtBat);

		/// <summary>
		/// Null for the first event of an at-bat; it does not reach back into earlier at-bats.
		/// </summary>
		public IAtBatEvent PreviousEventInAtBat => AtBatEventIndex == 0 ? null : AtBat.Events[AtBatEventIndex - 1];

		/// <summary>
		/// Nearest-first order, so FirstOrDefault on it returns the closest earlier event; each
		/// earlier at-bat's events are reversed before they are appended.
		/// </summary>
		public IEnumerable<IAtBatEvent> PreviousEventsInGameReversed => PreviousEventsInAtBatReversed.Concat(AtBat.PreviousAtBatsInGameReversed.SelectMany(ab => ab.Events.Reverse()));

		public IAtBatEvent PreviousEventInGame => PreviousEventsInGameReversed.FirstOrDefault();

		public IEnumerable<IAtBatEvent> NextEventsInGame => NextEventsInAtBat.Concat(AtBat.NextAtBatsInGame.SelectMany(ab => ab.Events));

		public IEnumerable<IAtBatEvent> NextEventsInInningHalf => NextEventsInAtBat.Concat(AtBat.NextAtBatsInInningHalf.SelectMany(ab => ab.Events));

		public IEnumerable<IAtBatEvent> PreviousEventsInAtBat => AtBat.Events.Take(AtBatEventIndex);

		/// <summary>
		/// Walks AtBat.Events downward from the slot just before AtBatEventIndex; an index of 0
		/// yields nothing.
		/// </summary>
		public IEnumerable<IAtBatEvent> PreviousEventsInAtBatReversed
		{
			get
			{
				for (var i = AtBatEventIndex - 1; i >= 0; i--)
				{
					yield return AtBat.Events[i];
				}
			}
		}

		public IEnumerable<IAtBatEvent> NextEventsInAtBat => AtBat.Events.Skip(AtBatEventIndex + 1);

		public IAtBatEvent NextEventInAtBat => NextEventsInAtBat.FirstOrDefault();

		public IAtBatEvent NextEventInGame => NextEventsInGame.FirstOrDefault();

		public IAtBatVideoEvent PreviousVideoEventInGame => PreviousEventsInGameReversed.OfType<IAtBatVideoEvent>().FirstOrDefault();

		public IAtBatVideoEvent NextVideoEventInGame => NextEventsInGame.OfType<IAtBatVideoEvent>().FirstOrDefault();

		public IEnumerable<IPitchEvent> PreviousPitchEventsInGame => AtBat.PreviousAtBatsInGame.SelectMany(ab => ab.PitchEvents).Concat(PreviousPitchEventsInAtBat);

		public IEnumerable<IPitchEvent> PreviousPitchEventsInGameReversed => PreviousPitchEventsInAtBatReversed.Concat(AtBat.PreviousAtBatsInGameReversed.SelectMany(ab => ab.PitchEvents.Reverse()));

		public IPitchEvent PreviousPitchEventInGame => PreviousPitchEventsInGameReversed.FirstOrDefault();

		public IEnumerable<IPitchEvent> NextPitchEventsInGame => NextPitchEventsInAtBat.Concat(AtBat.NextAtBatsInGame.SelectMany(ab => ab.PitchEvents));

		public IPitchEvent NextPitchEventInGame => NextPitchEventsInGame.FirstOrDefault();

		public IEnumerable<IPitchEvent> PreviousPitchEventsInInningHalf => AtBat.PreviousAtBatsInInningHalf.SelectMany(ab => ab.PitchEvents).Concat(PreviousPitchEventsInAtBat);

		public IEnumerable<IPitchEvent> PreviousPitchEventsInInningHalfReversed => PreviousPitchEventsInAtBatReversed.Concat(AtBat.PreviousAtBatsInInningHalfReversed.SelectMany(ab => ab.PitchEvents.Reverse()));

		public IEnumerable<IAtBatEvent> PreviousEventsInInningHalfReversed => PreviousEventsInAtBatReversed.Concat(AtBat.PreviousAtBatsInInningHalfReversed.SelectMany(ab => ab.Events.Reverse()));

		/// <summary>
		/// Adds the at-bat's earlier pitch events from halves of the same kind, top or bottom,
		/// which is what GetBatterShift falls back on when the current half has no earlier pitch.
		/// </summary>
		public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKind => AtBat.PreviousPitchEventsOfSameInningHalfKind.Concat(PreviousPitchEventsInAtBat);

		public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKindReversed => PreviousPitchEventsInAtBatReversed.Concat(AtBat.PreviousPitchEventsOfSameInningHalfKindReversed);

		public IPitchEvent PreviousPitchEventInInningHalf => PreviousPitchEventsInInningHalfReversed.FirstOrDefault();

		public IAtBatEvent PreviousEventInInningHalf => PreviousEventsInInningHalfReversed.FirstOrDefault();

		public IEnumerable<IPitchEvent> NextPitchEventsInInningHalf => NextPitchEventsInAtBat.Concat(AtBat.NextAtBatsInInningHalf.SelectMany(ab => ab.PitchEvents));

		public IPitchEvent NextPitchEventInInningHalf => NextPitchEventsInInningHalf.FirstOrDefault();

		[Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.")]
		public abstract bool IsPitchEvent { get; }

		/// <summary>
		/// The pitch-event variants filter the same slot ranges by type, so non-pitch events are
		/// skipped but still take up indexes.
		/// </summary>
		public virtual IEnumerable<IPitchEvent> PreviousPitchEventsInAtBat => AtBat.Events.Take(AtBatEventIndex).OfType<IPitchEvent>();

		public virtual IEnumerable<IPitchEvent> PreviousPitchEventsInAtBatReversed
		{
			get
			{
				for (var i = AtBatEventIndex - 1; i >= 0; i--)
				{
					if (AtBat.Events[i] is IPitchEvent abp)
					{
						yield return abp;
					}
				}
			}
		}

		public virtual IPitchEvent PreviousPitchEventInAtBat => PreviousPitchEventsInAtBatReversed.FirstOrDefault();

		public virtual IEnumerable<IPitchEvent> NextPitchEventsInAtBat => NextEventsInAtBat.OfType<IPitchEvent>();

		public virtual IPitchEvent NextPitchEventInAtBat => NextPitchEventsInAtBat.FirstOrDefault();

		public IEnumerable<Pitch> PreviousPitchesInGame => AtBat.PreviousAtBatsInGame.SelectMany(ab => ab.Pitches).Concat(PreviousPitchesInAtBat);

		public IEnumerable<Pitch> PreviousPitchesInGameReversed => PreviousPitchesInAtBatReversed.Concat(AtBat.PreviousAtBatsInGameReversed.SelectMany(ab => ab.Pitches.Reverse()));

		public IEnumerable<Pitch> NextPitchesInGame => NextPitchesInAtBat.Concat(AtBat.NextAtBatsInGame.SelectMany(ab => ab.Pitches));

		public IEnumerable<Pitch> NextPitchesInInningHalf => NextPitchesInAtBat.Concat(AtBat.NextAtBatsInInningHalf.SelectMany(ab => ab.Pitches));

		/// <summary>
		/// These filter by the concrete Pitch class, which is narrower than the IPitchEvent filter
		/// above.
		/// </summary>
		public virtual IEnumerable<Pitch> PreviousPitchesInAtBat => AtBat.Events.Take(AtBatEventIndex).OfType<Pitch>();

		public virtual IEnumerable<Pitch> PreviousPitchesInAtBatReversed
		{
			get
			{
				for (var i = AtBatEventIndex - 1; i >= 0; i--)
				{
					if (AtBat.Events[i] is Pitch pitch)
					{
						yield return pitch;
					}
				}
			}
		}

		public virtual Pitch PreviousPitchInAtBat => PreviousPitchesInAtBatReversed.FirstOrDefault();

		public virtual IEnumerable<Pitch> NextPitchesInAtBat => NextEventsInAtBat.OfType<Pitch>();

		public virtual Pitch NextPitchInAtBat => NextPitchesInAtBat.FirstOrDefault();

		public Pitch PreviousPitchInGame => PreviousPitchesInGameReversed.FirstOrDefault();

		public Pitch NextPitchInGame => NextPitchesInGame.FirstOrDefault();

		public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKind => AtBat.PreviousPitchesOfSameInningHalfKind.Concat(PreviousPitchesInAtBat);

		public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKindReversed => PreviousPitchesInAtBatReversed.Concat(AtBat.PreviousPitchesOfSameInningHalfKindReversed);

		/// <summary>
		/// Passes this event's own index to the at-bat, which performs the insertion.
		/// </summary>
		public Pitch InsertPitchBefore() => AtBat.InsertPitchBefore(AtBatEventIndex);

		public IGameTeamLineup GetLineupBefore(GameTeamType teamType)
		{
			// Wraps the team's game lineup so that each player maps to their shift just before
			// this event; GetLineupAfter maps each player to the shift after it.
			return new GameTeamLineupWrapper(AtBat.InningHalf.Inning.Game[teamType], p => p.GetShiftBefore(this, false));
		}

		public IGameTeamLineup GetLineupAfter(GameTeamType teamType)
		{
			return new GameTeamLineupWrapper(AtBat.InningHalf.Inning.Game[teamType], p => p.GetShiftAfter(this));
		}

		/// <summary>
		/// Applies lineup edits so they take effect before this event, and returns the
		/// lineup-change event that holds them, or null if that change ended up empty and was
		/// removed. The target is this event if it is a lineup change; otherwise the nearest
		/// earlier event in the game when that is one; otherwise a new change inserted at this
		/// event's slot.
		/// </summary>
		public CompositeLineupChange ChangeLineupsBefore(IEnumerable<IGamePlayerShiftInfo> lineups)
		{
			ModelContract.RequiresArgumentNotNull(lineups != null, nameof(lineups));

			var changeMode = ChangeLineupMode.Edit;
			var change = this as CompositeLineupChange;

			IAtBatEvent prevEvent = null;
			if (change == null)
			{
				// Replay events are skipped in the backward search unless Replay.IsSeparateEvent
				// is set, so a replay between an earlier lineup change and this event does not
				// force a new insert.
				prevEvent = PreviousEventsInGameReversed.FirstOrDefault(e => e.AtBatEventType != AtBatEventType.Replay || Replay.IsSeparateEvent);
				change = prevEvent as CompositeLineupChange;
			}

			// The next event's catcher state and the event count are captured before any edit,
			// because the insert and removals below can change both.
			var clearCatcher = AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen);
			var nextChange = NextEventInGame as CompositeLineupChange;
			var nextCatcher = nextChange?.CatcherShift as GamePlayerShiftEx;
			bool catcherWasNull = nextCatcher?.PrevShift == null;
			Player catcherPlayer = nextCatcher?.Player;
			int eventsCount = AtBat.Events.Count;

			// Editing this event and reusing an earlier change both use Edit mode; only a missing
			// earlier change leads to Insert.
			if (this is CompositeLineupChange)
			{
				changeMode = ChangeLineupMode.Edit;
			}
			else if (prevEvent == null || change == null)
			{
				change = AtBat.InsertLineupChange(AtBatEventIndex);
				changeMode = ChangeLineupMode.Insert;
			}
			else
			{
				changeMode = ChangeLineupMode.Edit;
			}

			// Both teams report changes that may now be empty; these are gathered first and pruned
			// only after both teams are done.
			var changesToCheckIfEmpty = new HashSet<CompositeLineupChange>();

			AtBat.InningHalf.OffenseTeam.ChangeLineup(lineups, changeMode, change, c => changesToCheckIfEmpty.Add(c));
			AtBat.InningHalf.DefenseTeam.ChangeLineup(lineups, changeMode, change, c => changesToCheckIfEmpty.Add(c));

			foreach (var cch in changesToCheckIfEmpty)
			{
				cch.RemoveIfEmpty();
			}

			// Bullpen only. Suppose a new change was inserted, so the event count grew, and the
			// following lineup change had set a catcher with no prior shift. If the new change
			// also sets that same player with no prior shift, the following change is removed.
			if (clearCatcher && nextCatcher != null && Helpers.Count(AtBat.Events) > eventsCount && catcherWasNull && change != null)
			{
				var succCatcher = change.CatcherShift as GamePlayerShiftEx;
				if (succCatcher?.PrevShift == null)
				{
					if (catcherPlayer.Equals(change.CatcherShift?.Player))
					{
						nextChange.Remove();
					}
				}
			}

			// In batting-practice and bullpen sessions, batters of both teams are stripped from
			// the change after the edits.
			if (AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen))
			{
				change?.RemoveAllBatters(AtBat.InningHalf.OffenseTeam);
				change?.RemoveAllBatters(AtBat.InningHalf.DefenseTeam);
			}

			// RemoveIfEmpty runs again because the stripping above can empty the change; a true
			// result makes the method return null.
			return change?.RemoveIfEmpty() == true ? null : change;
		}

		/// <summary>
		/// Resolves the pitcher among the defending team's game players: the home team in a top
		/// half, the away team in a bottom half. A null pitcher leaves all three counts at zero.
		/// </summary>
		public void CalculateTotalPitcherBallsStrikesBefore(Player pitcher, bool inclusive, out int pitches, out int balls, out int strikes)
		{
			GamePlayer pitchig = null;
			if (pitcher != null)
			{
				pitchig = AtBat.InningHalf.Kind == InningHalfKind.Top
					? AtBat.InningHalf.Inning.Game.FindHomeTeamPlayerById(pitcher.Id)
					: AtBat.InningHalf.Inning.Game.FindAwayTeamPlayerById(pitcher.Id);
			}

			CalculateTotalPitcherBallsStrikesBefore(pitchig, inclusive, out pitches, out balls, out strikes);
		}

		private void CalculateTotalPitcherBallsStrikesBefore(GamePlayer pitcher, bool inclusive, out int pitches, out int balls, out int strikes)
		{
			pitches = 0;
			balls = 0;
			strikes = 0;

			if (pitcher == null)
			{
				return;
			}

			// Walks the pitcher's pitch events in list order and stops at the first one that
			// compares after this event, or at this event itself unless inclusive is set.
			foreach (var prevPitchEvent in pitcher.PitchesAsPitcher)
			{
				var compareResult = prevPitchEvent.CompareTo(this);
				if (compareResult > 0)
				{
					return;
				}

				if (compareResult == 0 && !inclusive)
				{
					return;
				}

				// Events with an ignored modifier are skipped entirely, so they add nothing to
				// pitches either.
				if (PitchResultMapper.ShouldIgnoreForCounts(prevPitchEvent.Modifier))
				{
					continue;
				}

				// A ball or an illegal-pitch modifier adds a ball, and a strike, foul or hit adds
				// a strike. Pitches counts every event that is not ignored, even one that is
				// neither; for example, ball, foul, ignored, hit gives pitches 3, balls 1, strikes
				// 2.
				if (PitchResultMapper.IsBall(prevPitchEvent.Result) || prevPitchEvent.Modifier == PitchResultModifier.IllegalPitch)
				{
					balls++;
				}
				else if (PitchResultMapper.IsStrike(prevPitchEvent.Result) || PitchResultMapper.IsFoul(prevPitchEvent.Result) || PitchResultMapper.IsHit(prevPitchEvent.Result))
				{
					strikes++;
				}

				++pitches;
			}
		}

		public VideoAnalysisInfo VideoAnalysis { get; set; }

		/// <summary>
		/// Adds the given delta to TotalPitcherPitchesAfter on every later Pitch in the game thrown
		/// by the same player as this event's pitcher; for example, +1 after a pitch has been added
		/// here.
		/// </summary>
		public void UpdateTotalPitchesCountForOtherPitcherEvents(int pitchesCountChange)
		{
			foreach (var abe in NextPitchEventsInGame)
			{
				if (abe is Pitch pitch && Equals(pitch.PitcherShift.Player, PitcherShift.Player))
				{
					pitch.TotalPitcherPitchesAfter += pitchesCountChange;
				}
			}
		}

		/// <summary>
		/// The explicit read-only interface members forward to the typed public members.
		/// </summary>
		IReadOnlyAtBat IReadOnlyAtBatEvent.AtBat => AtBat;
		IReadOnlyRunnersOnBases IReadOnlyAtBatEvent.StartRunnersOnBase => StartRunnersOnBase;
		IReadOnlyGamePlayerShift IReadOnlyAtBatEvent.PitcherShift => PitcherShift;
		IReadOnlyGamePlayerShift IReadOnlyAtBatEvent.BatterShift => BatterShift;
		IReadOnlyGamePlayerShift IReadOnlyAtBatEvent.CatcherShift => CatcherShift;
		IReadOnlyCollection<IReadOnlyBaseRunning> IReadOnlyAtBatEvent.BaseRunnings => GetBaseRunnings();

		public int CompareTo(IReadOnlyAtBatEvent other) => Comparer.Compare(this, other);

		public int CompareTo(IAtBatEvent other) => Comparer.Compare(this, other);

		/// <summary>
		/// Reports at most one index problem, checked in this order: negative, past the end of
		/// AtBat.Events, or the slot holding a different object.
		/// </summary>
		internal virtual IEnumerable<string> ValidateIntegrity(
			int pitchEventNumberInGame,
			Dictionary<GamePlayer, int> pitchCountByPitcher)
		{
			var issues = new List<string>();

			if (AtBatEventIndex < 0)
			{
				issues.Add($"{this}  AtBatEventIndex is {AtBatEventIndex}.");
			}
			else if (AtBatEventIndex >= AtBat.Events.Count)
			{
				issues.Add($"{this} AtBatEventIndex {AtBatEventIndex} >= {AtBat} Events.Count = {AtBat.Events.Count}.");
			}
			else if (!ReferenceEquals(AtBat.Events[AtBatEventIndex], this))
			{
				issues.Add($"{this} AtBatEventIndex = {AtBatEventIndex} but {AtBat} Events[{AtBatEventIndex}] = {AtBat.Events[AtBatEventIndex]}.");
			}

			if (issues.Count > 0)
			{
				// When a problem was found, the index is reset by searching the at-bat's events
				// for this instance, so later navigation uses the real slot.
				AtBatEventIndex = Helpers.IndexOf<IAtBatEvent>(AtBat.Events, this);
			}

			return issues;
		}

		/// <summary>
		/// Replacement and removal are carried out by the owning at-bat, which receives this event.
		/// </summary>
		public virtual Pitch ReplaceWithPitch() => AtBat.ReplaceWithPitch(this);

		public virtual IPickOffEvent ReplaceWithPickOffEvent(PickOffEventType eventType, int baseIndex)
		{
			// Only bases 1 to 3 are accepted; any other value throws before the at-bat is touched.
			if (baseIndex < 1 || baseIndex > 3)
			{
				throw new ArgumentOutOfRangeException(nameof(baseIndex), baseIndex, @"Value must be between 0 and 3.");
			}

			return AtBat.ReplaceWithPickOffEvent(this, eventType, baseIndex);
		}

		public virtual Balk ReplaceWithBalk() => AtBat.ReplaceWithBalk(this);

		public virtual RunnerLeftEarly ReplaceWithRunnerLeftEarly() => AtBat.ReplaceWithRunnerLeftEarly(this);

		public virtual IntentionalWalk ReplaceWithIntentionalWalk() => AtBat.ReplaceWithIntentionalWalk(this);

		public virtual Replay ReplaceWithReplay() => AtBat.ReplaceWithReplay(this);

		public virtual Challenge ReplaceWithChallenge() => AtBat.ReplaceWithChallenge(this);

		public virtual InterruptionOfPlay ReplaceWithInterruptionOfPlay() => AtBat.ReplaceWithInterruptionOfPlay(this);

		public virtual OtherEvent ReplaceWithOther() => AtBat.ReplaceWithOther(this);

		public virtual void Remove() => AtBat.RemoveEvent(this);

		protected virtual IReadOnlyCollection<BaseRunning> GetBaseRunnings() => EmptyBaseRunnings;

		/// <summary>
		/// Runners at the start equal the end runners of the nearest earlier event in the same
		/// half, whatever its type; the first event of a half starts with empty bases. This
		/// recurses back through the half's earlier events.
		/// </summary>
		protected virtual IReadOnlyRunnersOnBases GetStartRunnersOnBase()
		{
			return PreviousEventInInningHalf?.EndRunnersOnBase ?? RunnersOnBasesCollection.Empty;
		}

		/// <summary>
		/// By default an event leaves the runners as it found them; only an override here lets an
		/// event move runners.
		/// </summary>
		protected virtual IReadOnlyRunnersOnBases GetEndRunnersOnBase() => GetStartRunnersOnBase();

		protected virtual int GetOutsBefore()
		{
			// Only pitch events carry outs forward here, so non-pitch events in between are
			// ignored; the count is 0 at the start of a half.
			return PreviousPitchEventInInningHalf?.OutsCountAfter ?? 0;
		}

		protected virtual int GetOutsAfter()
		{
			return GetOutsBefore();
		}

		protected virtual IReadOnlyAtBatCount GetCountBefore()
		{
			// A catcher pickoff takes the previous pitch event's count before, while other events
			// take its count after. With no earlier pitch event in the at-bat, the count is empty.
			if (AtBatEventType == AtBatEventType.PickOffAttempt && this is IReadOnlyPickOffEvent pickOff && pickOff.IsCatcher)
			{
				return PreviousPitchEventInAtBat?.CountBefore ?? AtBatCountBase.Empty;
			}
			return PreviousPitchEventInAtBat?.CountAfter ?? AtBatCountBase.Empty;
		}

		protected virtual IReadOnlyAtBatCount GetCountAfter()
		{
			return GetCountBefore();
		}

		protected virtual IGamePlayerShift GetPitcherShift()
		{
			// Read from the defense lineup after this event rather than before, so a substitution
			// made by this event is included; GetCatcherShift does the same.
			return DefenseLineupAfter[FieldPosition.Pitcher].FirstOrDefault();
		}

		protected virtual IGamePlayerShift GetBatterShift()
		{
			// Looks for the nearest earlier pitch event in this at-bat, then in this half, then in
			// earlier halves of the same kind.
			var lastPitch = PreviousPitchEventInAtBat ??
				PreviousPitchEventInInningHalf ??
				PreviousPitchEventsOfSameInningHalfKindReversed.FirstOrDefault();

			if (lastPitch == null) // Means the first event of whole game
			{
				return OffenseLineupBefore
					.Where(sh => sh.BatOrder > 0)
					.OrderBy(sh => sh.BatOrder)
					.FirstOrDefault();
			}

			// Within the same at-bat, the batter stays in the same batting-order slot.
			if (lastPitch.AtBat == AtBat)
			{
				return OffenseLineupBefore[lastPitch.BatterShift.BatOrder];
			}

			// When the previous at-bat ended with fewer than three outs, or should advance the
			// batter, the lineup supplies the next batter. After a third out that does not
			// advance, the same slot bats again.
			if (lastPitch.OutsCountAfter < 3 || lastPitch.ShouldAdvanceToNextBatterAfter())
			{
				return OffenseLineupBefore.GetNewBatterFromPrevPitch(lastPitch, this);
			}

			return OffenseLineupBefore[lastPitch.BatterShift.BatOrder];
		}

		protected virtual IGamePlayerShift GetCatcherShift()
		{
			return DefenseLineupAfter[FieldPosition.Catcher].FirstOrDefault();
		}

		protected virtual Hand GetPitchHand()
		{
			// Takes the hand from the next pitch event in this at-bat with the same pitcher, else
			// from the nearest earlier one in the game. A missing or Switch result falls back to
			// the player's own hand, and a Switch that remains becomes None.
			var result = CalculatedAdvancedTags.GetValue(this, e => e.PitcherShift?.Player, (IPitchEvent pe) => pe.PitchHand);
			if (result == Hand.None || result == Hand.Switch)
			{
				result = PitcherShift?.Player.PitchHand ?? Hand.None;
			}

			if (result == Hand.Switch)
			{
				result = Hand.None;
			}

			return result;
		}

		protected virtual Hand GetBatHand()
		{
			// Resolved the same way as the pitch hand, but by matching the batter.
			var result = CalculatedAdvancedTags.GetValue(this, e => e.BatterShift?.Player, (IPitchEvent pe) => pe.BatHand);
			if (result == Hand.None || result == Hand.Switch)
			{
				result = BatterShift?.Player.BatHand ?? Hand.None;
			}

			if (result == Hand.Switch)
			{
				result = Hand.None;
			}

			return result;
		}

		protected virtual IReadOnlyScore GetScoreBefore()
		{
			// Taken from the nearest earlier pitch event anywhere in the game, so non-pitch events
			// in between do not supply the score; before the first pitch, the score is empty.
			return PreviousPitchEventInGame?.ScoreAfter ?? ReadOnlyScore.Empty;
		}

		public override string ToString() => Abbreviation + ". " + GetType().Name;

		private static partial class CalculatedAdvancedTags
		{
			[SuppressMessage("ReSharper", "UnusedParameter.Local")]
			internal static TValue GetValue<TEvent, TValue>(IAtBatEvent holder, Func<IAtBatEvent, Player> playerSelector, Func<TEvent, TValue> valueSelector)
				where TEvent : IAtBatEvent
			{
				var player = playerSelector(holder);
				if (player == null)
				{
					// With no player there is nothing to match against, so the type's default
					// value is returned.
					return default;
				}

				// Only the first following event of type TEvent in the at-bat is tried. If its
				// player differs, the search turns backward through the game rather than
				// continuing forward.
				var sameTypeEvent = holder.NextEventsInAtBat.OfType<TEvent>().FirstOrDefault();

				if (sameTypeEvent != null && player.Equals(playerSelector(sameTypeEvent)))
				{
					return valueSelector(sameTypeEvent);
				}

				sameTypeEvent = holder.PreviousEventsInGameReversed.OfType<TEvent>().FirstOrDefault(p => player.Equals(playerSelector(p)));

				if (sameTypeEvent != null)
				{
					return valueSelector(sameTypeEvent);
				}

				return default;
			}
		}

		private sealed partial class AtBatEventComparer : IComparer<IReadOnlyAtBatEvent>
		{
			public int Compare(IReadOnlyAtBatEvent x, IReadOnlyAtBatEvent y)
			{
				// Events in different at-bats are ordered by the at-bat comparison alone; the
				// index only breaks ties within one at-bat.
				var result = x.AtBat.CompareTo(y.AtBat);
				return result != 0 ? result : x.AtBatEventIndex.CompareTo(y.AtBatEventIndex);
			}
		}
	}
}
