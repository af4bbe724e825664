/*
 * Tracks, for one batting-order slot of a team, the ordered sequence of player-and-position shifts
 * across a game, each starting at a lineup change, with an optional starting-lineup shift first.
 * SetShift is the main editor. It finds where a change falls via GetShiftBefore, then overwrites,
 * merges, extends or inserts shifts so that neighbouring shifts with identical player and position
 * collapse into one. It finally calls ReplacePlayerInNextPitchEvents to rewrite the player on
 * pitch events up to the next shift. Lookups by event assume the non-starting shifts are kept in
 * Start order, which SetShift keeps by inserting right after the shift active at the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
	internal sealed class GameTeamPosition
	{
		private readonly List<GamePlayerShiftEx> _shifts = new List<GamePlayerShiftEx>();

		internal GameTeamPosition(GameTeam team, int batOrder)
		{
			GameTeam = team;
			BatOrder = batOrder;
		}

		internal GameTeamPosition(GameTeam team, int batOrder, GamePlayer player, FieldPosition position)
			: this(team, batOrder)
		{
			_shifts.Add(new GamePlayerShiftEx(this, player, position, null));
		}

		internal GameTeam GameTeam { get; }

		internal int BatOrder { get; }

		internal IReadOnlyList<GamePlayerShiftEx> Shifts => _shifts;

		/// <summary>
		/// Null when the list is empty or its first shift is not a starting-lineup shift, so code
		/// below treats the starting shift as optional.
		/// </summary>
		internal GamePlayerShiftEx StartingLineupShift => _shifts.FirstOrDefault() is {IsStartingLineupShift: true} shift ? shift : null;

		internal GamePlayerShiftEx FirstShift => _shifts.FirstOrDefault();

		internal GamePlayerShiftEx LastShift => _shifts.LastOrDefault();

		/// <summary>
		/// Records that player plays position from start onward, and a null start edits the
		/// starting lineup. reportLineupChangeToCheckIfEmpty receives the start of every shift that
		/// gets removed or absorbed, so the caller can drop lineup changes left empty. oldPlayer is
		/// the player to replace in pitch events and may be overwritten by the player of the shift
		/// being edited.
		/// </summary>
		internal void SetShift(GamePlayer player, FieldPosition position, CompositeLineupChange start, bool replaceInNextOffenceEvents = false, bool replaceInNextDefenceEvents = false,
			System.Action<CompositeLineupChange> reportLineupChangeToCheckIfEmpty = null, GamePlayer oldPlayer = null)
		{
			var index = 0;
			CompositeLineupChange nextShiftStart = null;
			if (start == null)
			{
				// Leading substitution shifts that already match the new starting player and
				// position would become no-op changes, so they are removed until a differing one
				// is found; that one bounds the pitch-event rewrite.
				var next = _shifts.FirstOrDefault(sh => !sh.IsStartingLineupShift);
				while (next != null && next.GamePlayer == player && next.Position == position)
				{
					reportLineupChangeToCheckIfEmpty?.Invoke(next.Start);
					var nextNext = next.NextShift;
					_shifts.RemoveAt(next.ShiftIndex);
					next = nextNext;
				}

				var shift = StartingLineupShift;
				if (shift != null)
				{
					// A null player clears the starting slot entirely.
					if (player == null)
					{
						_shifts.RemoveAt(shift.ShiftIndex);
					}
					else
					{
						if (shift.GamePlayer != null)
						{
							oldPlayer = shift.GamePlayer;
						}

						shift.GamePlayer = player;
						shift.Position = position;

						ReplacePlayerInNextPitchEvents(oldPlayer, shift.Start, next?.Start, shift, replaceInNextOffenceEvents, replaceInNextDefenceEvents);
					}

					return;
				}
			}
			else
			{
				var prevShift = GetShiftBefore(start, true);
				if (prevShift != null)
				{
					if (prevShift.GamePlayer == player && prevShift.Position == position)
					{
						// player has not changed during event
						return;
					}

					// A shift already begins at this change, so it is edited rather than a second
					// one added at the same point.
					if (prevShift.Start == start)
					{
						// replace current shift instead of add new
						if (prevShift.GamePlayer != null)
						{
							oldPlayer = prevShift.GamePlayer;
						}

						var prevPrevShift = prevShift.PrevShift;
						// If the preceding shift already has the new player and position, this
						// shift is redundant and is dropped, letting the earlier one run through.
						if (prevPrevShift != null && prevPrevShift.GamePlayer == player && prevPrevShift.Position == position)
						{
							reportLineupChangeToCheckIfEmpty?.Invoke(prevShift.Start);
							_shifts.RemoveAt(prevShift.ShiftIndex);
							prevShift = prevPrevShift;
						}
						else
						{
							prevShift.GamePlayer = player;
							prevShift.Position = position;
						}

						var nextShift = prevShift.NextShift;
						ReplacePlayerInNextPitchEvents(oldPlayer, start, nextShift?.Start, prevShift, replaceInNextOffenceEvents, replaceInNextDefenceEvents);

						// A following shift that now matches is merged away too; it is removed
						// after the rewrite, which stopped at its start because events from there
						// on already carry this player.
						if (nextShift != null && nextShift.GamePlayer == player && nextShift.Position == position)
						{
							reportLineupChangeToCheckIfEmpty?.Invoke(nextShift.Start);
							_shifts.RemoveAt(nextShift.ShiftIndex);
						}

						return;
					}

					// When the next shift already has the new player and position, its start is
					// pulled back to this change instead of inserting, and pitch events between
					// the two changes are rewritten from prevShift's player to it.
					index = prevShift.ShiftIndex;
					if (index < _shifts.Count - 1)
					{
						var nextShift = _shifts[index + 1];
						if (nextShift.GamePlayer == player && nextShift.Position == position)
						{
							reportLineupChangeToCheckIfEmpty?.Invoke(nextShift.Start);
							nextShiftStart = nextShift.Start;
							nextShift.Start = start;

							ReplacePlayerInNextPitchEvents(prevShift.GamePlayer, start, nextShiftStart, nextShift, replaceInNextOffenceEvents, replaceInNextDefenceEvents);
							return;
						}
					}

					index++;
				}
			}

			// Here index is 0 when no earlier shift exists, including a null start with no
			// starting shift, so the new shift goes first; otherwise it sits right after
			// prevShift.
			if (_shifts.Count > 0)
			{
				if (index > 0)
				{
					// A predecessor with no player falls back to the new player as the one to
					// replace.
					oldPlayer = _shifts[index - 1].GamePlayer;
					if (oldPlayer == null)
					{
						oldPlayer = player;
					}
				}

				if (index < _shifts.Count)
				{
					nextShiftStart = _shifts[index].Start;
				}
			}

			var newShift = new GamePlayerShiftEx(this, player, position, start);
			_shifts.Insert(index, newShift);

			ReplacePlayerInNextPitchEvents(oldPlayer, start, nextShiftStart, newShift, replaceInNextOffenceEvents, replaceInNextDefenceEvents);
		}

		internal void ResetAllShifts(GamePlayer player, FieldPosition position, CompositeLineupChange start)
		{
			var shift = new GamePlayerShiftEx(this, player, position, start);
			_shifts.Clear();
			_shifts.Add(shift);
		}

		internal GamePlayerShiftEx GetShiftBefore(IAtBatEvent item, bool inclusive)
		{
			System.ModelContract.RequiresArgumentNotNull(item != null, nameof(item));

			var result = StartingLineupShift;
			foreach (var shift in _shifts.SkipWhile(sh => sh.IsStartingLineupShift))
			{
				var cmp = shift.Start.CompareTo(item);
				if (cmp < 0)
				{
					result = shift;
					continue;
				}

				if (cmp == 0 && inclusive)
				{
					result = shift;
				}

				break;
			}

			return result;
		}

		internal GamePlayerShiftEx GetShiftAfter(IAtBatEvent item)
		{
			System.ModelContract.RequiresArgumentNotNull(item != null, nameof(item));

			var result = StartingLineupShift;
			foreach (var shift in _shifts.SkipWhile(sh => sh.IsStartingLineupShift))
			{
				if (shift.Start.CompareTo(item) > 0)
				{
					break;
				}

				result = shift;
			}

			return result;
		}

		internal GamePlayer FindGamePlayer(string playerId)
		{
			return _shifts.Select(sh => sh.GamePlayer).FirstOrDefault(gp => gp != null && gp.Player.Id == playerId);
		}

		internal IEnumerable<GamePlayerShiftEx> FindGamePlayerShifts(GamePlayer player)
		{
			return _shifts.Where(sh => sh.GamePlayer == player);
		}

		internal IEnumerable<System.Tuple<IGamePlayerShift, IGamePlayerShift>> GetLineupChanges(IAtBatEvent change, bool includeNonBatterOut)
		{
			int start, count;
			if (StartingLineupShift == null)
			{
				start = 0;
				count = _shifts.Count;
			}
			else
			{
				start = 1;
				count = _shifts.Count - 1;
			}

			return Enumerable.Range(start, count)
				.Where(i => Equals(change, _shifts[i].Start) && (_shifts[i].GamePlayer != null || BatOrder == 0 && includeNonBatterOut))
				.Select(i => Tuple.Create((IGamePlayerShift)(i > 0 && _shifts[i - 1]?.GamePlayer != null ? _shifts[i - 1] : null), (IGamePlayerShift)(_shifts[i].GamePlayer != null ? _shifts[i] : null)))
				.Where(t => t.Item1 != null || t.Item2 != null);
		}

		internal void RemoveShiftsAfter(IAtBatEvent change)
		{
			foreach (var item in _shifts.Where(sh => sh.CompareTo(change) > 0).ToArray())
			{
				_shifts.Remove(item);
			}
		}

		public override string ToString()
		{
			return string.Join(" => ", _shifts);
		}

		/// <summary>
		/// Swaps oldPlayer for the new shift on offence and/or defence in pitch events after
		/// fromEvent (from the game's first when null) and before toEvent (to the end when null).
		/// When any Pitch changed, pitcher running totals are renumbered for the later pitches.
		/// Nothing happens without a side flag or when the new shift has no player.
		/// </summary>
		internal static void ReplacePlayerInNextPitchEvents(GamePlayer oldPlayer, CompositeLineupChange fromEvent, CompositeLineupChange toEvent, IGamePlayerShift newPlayerShift, bool offence, bool defence)
		{
			if (!offence && !defence)
			{
				return;
			}

			if (newPlayerShift.GamePlayer == null)
			{
				return;
			}

			IEnumerable<IPitchEvent> pitchEvents;
			if (fromEvent == null)
			{
				pitchEvents = newPlayerShift.GamePlayer.GameTeam.Game.PitchEvents;
			}
			else
			{
				pitchEvents = fromEvent.NextPitchEventsInGame;
			}

			if (toEvent != null)
			{
				pitchEvents = pitchEvents.TakeWhile(pe => pe.CompareTo(toEvent) < 0);
			}

			var repl = 0;
			foreach (var pitchEvent in pitchEvents.Cast<PitchEventBase>())
			{
				pitchEvent.ReplacePlayer(oldPlayer, newPlayerShift, offence, defence, out var m);
				// Only real pitches count toward the totals; other pitch events are rewritten but
				// not counted.
				if (m && pitchEvent is Pitch)
				{
					repl++;
				}
			}

			if (repl > 0)
			{
				var pitches = fromEvent?.NextPitchesInGame ?? newPlayerShift.GamePlayer.GameTeam.Game.Pitches;
				// Counting resumes from the new pitcher's last total before fromEvent, or 0.
				// Example: 10 earlier pitches and 3 reassigned pitches give the new pitcher 11,
				// 12, 13, then 14 onward for their later pitches, while a different old pitcher's
				// later totals drop by 3.
				var cnt = fromEvent?.PreviousPitchesInGameReversed.Where(p => Equals(p.PitcherShift.Player, newPlayerShift.Player)).Select(p => p.TotalPitcherPitchesAfter).FirstOrDefault() ?? 0;
				foreach (var pitch in pitches)
				{
					// Pitches whose modifier is excluded from counts keep their totals and do not
					// advance cnt.
					if (PitchResultMapper.ShouldIgnoreForCounts(pitch.Modifier))
					{
						continue;
					}

					if (oldPlayer != null && Equals(pitch.PitcherShift.Player, oldPlayer.Player))
					{
						if (Equals(newPlayerShift.Player, oldPlayer.Player))
						{
							// The same player was kept, so the totals continue from their earlier count.
							pitch.TotalPitcherPitchesAfter = ++cnt;
						}
						else
						{
							pitch.TotalPitcherPitchesAfter -= repl;
						}
					}
					else if (Equals(pitch.PitcherShift.Player, newPlayerShift.Player))
					{
						pitch.TotalPitcherPitchesAfter = ++cnt;
					}
				}
			}
		}
	}
}
