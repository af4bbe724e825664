/*
 * Represents one player's stint in a team's batting-order slot, with its field position and the
 * lineup change that started it. Shifts sit in the parent's Shifts list. Previous and next
 * navigation throws if this shift is not in that list. A null Start marks the starting-lineup
 * shift, which sorts before every at-bat event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games {
	public sealed class GamePlayerShiftEx : ReactiveObject, IGamePlayerShift {
		GamePlayer? _player = null;
		internal GamePlayerShiftEx(GameTeamPosition parent, GamePlayer player, FieldPosition position, CompositeLineupChange? start)
			=> (Parent, GamePlayer, Position, Start) = (parent, player, position, start);
		GameTeamPosition Parent { get; }
		public GamePlayer? GamePlayer {
			get { return _player; }
			internal set {
				// Reassigning the same player returns early, so no change notifications are
				// raised.
				if (_player == value)
					return;
				this.RaiseAndSetIfChanged(ref _player, value);
				// Player and Number are derived from GamePlayer, so they need explicit
				// notifications.
				this.RaisePropertyChanged(nameof(Player));
				this.RaisePropertyChanged(nameof(Number));
			}
		}
		IReadOnlyGamePlayer? IReadOnlyGamePlayerShift.GamePlayer => this.GamePlayer;
		public FieldPosition Position { get; internal set; }
		public FieldPosition RosterPosition => (GamePlayer is not null) ? GamePlayer.RosterPosition : FieldPosition.None;

		public int BatOrder => Parent.BatOrder;
		public int? Number => GamePlayer?.Number;
		public Player? Player => GamePlayer?.Player;
		public GameTeamType GameTeamType => Parent.GameTeam.GameTeamType;

		public CompositeLineupChange? Start { get; internal set; }
		public bool IsStartingLineupShift => Start is null;

		/// <summary>
		/// The predicate compares by reference, not via the overridden Equals, and yields -1 when
		/// absent.
		/// </summary>
		internal int ShiftIndex => Parent.Shifts.IndexOf(sh => sh == this);
		internal GamePlayerShiftEx? PrevShift {
			get {
				var index = ShiftIndex;
				if (index < 0)
					throw new InvalidOperationException($"{this} not found in shifts.");
				if (index == 0)
					return null;
				return Parent.Shifts[index - 1];
			}
		}
		internal GamePlayerShiftEx? NextShift {
			get {
				var index = ShiftIndex;
				if (index < 0)
					throw new InvalidOperationException($"{this} not found in shifts.");
				if (index == Parent.Shifts.Count - 1)
					return null;
				return Parent.Shifts[index + 1];
			}
		}
		IEnumerable<GamePlayerShiftEx> PrevShiftsReversed {
			get {
				// Walks back toward index 0, so the nearest earlier shift comes first.
				for (int i = ShiftIndex - 1; i >= 0; --i)
					yield return Parent.Shifts[i];
			}
		}
		/// <summary>
		/// Skips pinch and courtesy substitutes to find the last player who actually held a field
		/// position, or null if none.
		/// </summary>
		internal GamePlayerShiftEx? PrevNonPinchShift => PrevShiftsReversed.FirstOrDefault(psh => psh.Position is not (
			FieldPosition.PinchHitter or
			FieldPosition.PinchRunner or
			FieldPosition.CourtesyRunner
		));

		public int CompareTo(IAtBatEvent? other) {
			if (other is null) {
				// A starting-lineup shift sorts first even against null, and any other shift sorts
				// after null.
				return (Start is null) ? -1 : 1;
			} else {
				return (Start is null) ? -1 : Start!.CompareTo(other);
			}
		}

		public override string ToString() {
			var num = Number.ToJerseyNumberLabel(" #");
			string data = $"{BatOrder}. {Player}{num} ({Position.GetAbbreviation()})";
			if (Start is not null)
				data += $" from {Start.Abbreviation}";
			return data;
		}
		public bool Equals(IGamePlayerShiftInfo? other) {
			return ModelExtensions.Equals(this, other);
		}
		public override bool Equals(object? obj) {
			return Equals(obj as IGamePlayerShiftInfo);
		}

		/// <summary>
		/// Every shift in one batting-order slot gets the same hash.
		/// </summary>
		public override int GetHashCode() => BatOrder;
	}
}
