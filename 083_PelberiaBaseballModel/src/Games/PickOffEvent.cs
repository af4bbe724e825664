/*
 * Models a pick-off attempt, pick-off or pick-off error at a base as a pitch event, deriving its
 * pitch and at-bat event types from PickOffType. The type and base can be changed in place, and
 * the text form uses POA, PO or POE, adding C when IsCatcher is set.
 */
using System;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
	public sealed class PickOffEvent : PitchEventBase, IPickOffEvent
	{
		internal PickOffEvent(AtBat atBat, int atBatEventIndex, int pitchEventIndex,
			PickOffEventType eventType, int baseIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift)
			: base(atBat, atBatEventIndex, pitchEventIndex, pitcherShift, batterShift)
		{
			PickOffType = eventType;
			BaseIndex = baseIndex;
		}

		public override PitchEventType PitchEventType => PickOffType.ToPitchEventType();

		public override AtBatEventType AtBatEventType => PickOffType.ToAtBatEventType();

		public PickOffEventType PickOffType { get; private set; }

		public int BaseIndex { get; set; }

		public bool IsCatcher { get; set; }

		public int CompareTo(IReadOnlyPickOffEvent other)
		{
			return AtBatEventBase.Comparer.Compare(this, other);
		}

		public int CompareTo(IPickOffEvent other)
		{
			return AtBatEventBase.Comparer.Compare(this, other);
		}


		public override string ToString()
		{
			var catcherStr = IsCatcher ? "C" : string.Empty;
			switch (PickOffType)
			{
				case PickOffEventType.PickOffAttempt:
					return $"{Abbreviation}. POA{catcherStr} {BaseIndex}B.";

				case PickOffEventType.PickOff:
					// For a pick-off, the runner leaving the picked base is named when such a base
					// running exists.
					var baserunning = _baseRunnings.FirstOrDefault(br => br.FromBase == BaseIndex);
					if (baserunning != null)
					{
						return $"{Abbreviation}. PO{catcherStr} {BaseIndex}B: {baserunning.PlayerShift.Player}.";
					}

					return $"{Abbreviation}. PO{catcherStr} {BaseIndex}B.";

				case PickOffEventType.PickOffError:
					return $"{Abbreviation}. POE{catcherStr} {BaseIndex}B.";

				default:
					return base.ToString();
			}
		}

		/// <summary>
		/// Updates this event in place and returns it instead of creating a new one; only bases 1
		/// to 3 are accepted.
		/// </summary>
		public override IPickOffEvent ReplaceWithPickOffEvent(PickOffEventType eventType, int baseIndex)
		{
			if (baseIndex < 1 || baseIndex > 3)
			{
				throw new ArgumentOutOfRangeException(nameof(baseIndex), baseIndex, "Value must be between 0 and 3.");
			}

			if (eventType != PickOffType)
			{
				PickOffType = eventType;
			}

			BaseIndex = baseIndex;

			return this;
		}

		public override string ShortAbbreviation => BaseIndex.ToString();

		/// <summary>
		/// Reads a base digit and a thrower letter, C for catcher or P for pitcher, so "2C" gives
		/// (2, true). Surrounding spaces are trimmed, and a non-digit first character or any other
		/// letter throws.
		/// </summary>
		public static Tuple<int, bool> Parse(string abbr)
		{
			abbr = abbr?.Trim();
			System.ModelContract.RequiresArgumentNotNull(abbr, nameof(abbr));
			int b;
			bool c;
			b = int.Parse(abbr[0].ToString());

			switch (abbr[1])
			{
				default:
					throw new ArgumentException("Cannot parse '" + abbr + "' to pick off event data.", nameof(abbr));
				case 'C':
					c = true;
					break;
				case 'P':
					c = false;
					break;
			}

			return Tuple.Create(b, c);
		}
	}
}
