/*
 * Models a pickoff attempt inside an at-bat, filling its kind, target base and catcher flag from
 * either a game event or a practice session event. Each BuildEventDetails overload lets the base
 * class fill the shared fields first, then reads the stored pickoff kind twice: once for the base
 * and once for the model type. Equality and hashing rest on the database Id alone, and ordering
 * goes through the shared at-bat event comparer.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	internal sealed class MultiGamePickOffEvent :
		MultiGameEvent,
		Games.IReadOnlyPickOffEvent,
		IEquatable<MultiGamePickOffEvent>
	{
		/// <summary>
		/// A pickoff is not tied to a pitch, so the pitch number in the at-bat is passed as 0.
		/// </summary>
		internal MultiGamePickOffEvent(MultiGameAtBat ab, int atBatEventIndex)
			: base(ab, atBatEventIndex, 0)
		{}


		/// <summary>
		/// Follows PickOffType, so it only has meaning after BuildEventDetails has set that
		/// property.
		/// </summary>
		public override Games.AtBatEventType AtBatEventType => PickOffType.ToAtBatEventType();

		public Games.PickOffEventType PickOffType { get; private set; }

		public int BaseIndex { get; private set; }

		public bool IsCatcher { get; private set; }

		public int CompareTo(Games.IReadOnlyPickOffEvent other)
		{
			return Games.AtBatEventBase.Comparer.Compare(this, other);
		}

		internal override void BuildEventDetails(Baseball.DataContracts.BatballEventEntity dbEvent, bool includeTrackManFields = true)
		{
			base.BuildEventDetails(dbEvent, includeTrackManFields);

			// Example: SECOND_BASE_SPIN gives BaseIndex 2 here and PickOffType Pick two lines
			// below; a kind outside the nine listed gives 0 and None.
			BaseIndex = GetBaseIndexFromEvent(dbEvent.PickoffAttempt.Event);
			IsCatcher = dbEvent.PickoffAttempt.IsCatcher;
			PickOffType = GetPickOffTypeFromEvent(dbEvent.PickoffAttempt.Event);
		}

		internal override void BuildEventDetails(Baseball.DataContracts.Baseball.Practice.PracticeEventEntity dbSessionEvent)
		{
			base.BuildEventDetails(dbSessionEvent);

			BaseIndex = GetBaseIndexFromEvent(dbSessionEvent.PickoffAttempt.Event);
			IsCatcher = dbSessionEvent.PickoffAttempt.IsCatcher;
			PickOffType = GetPickOffTypeFromEvent(dbSessionEvent.PickoffAttempt.Event);
		}


		/// <summary>
		/// Maps each stored pickoff kind onto one of three model types. A kind not listed here
		/// gives None rather than an error.
		/// </summary>
		private static Games.PickOffEventType GetPickOffTypeFromEvent(LanvaLix.Baseball.PickoffType pickOffEvent)
		{
			switch (pickOffEvent)
			{
				case LanvaLix.Baseball.PickoffType.FIRST_BASE_FULL_SPIN:
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_FAKE_THROW:
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_MOVE:
					return Games.PickOffEventType.Dik;

				case LanvaLix.Baseball.PickoffType.FIRST_BASE_THREE_SIXTY_FORM_JUKE:
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_SPIN:
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_SPIN:
					return Games.PickOffEventType.Pick;

				case LanvaLix.Baseball.PickoffType.POST_FIRST_BASE_SPIN:
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_BREAK_BUT_STAY:
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_BREAK_BUT_STAY:
					return Games.PickOffEventType.SealOff;
			}

			return Games.PickOffEventType.None;
		}

		/// <summary>
		/// Groups the same nine stored kinds by base: the first-base kinds give 1, the second-base
		/// kinds 2, the seal-off kinds 3, and any other kind 0.
		/// </summary>
		private static int GetBaseIndexFromEvent(LanvaLix.Baseball.PickoffType pickOffEvent)
		{
			switch (pickOffEvent)
			{
				case LanvaLix.Baseball.PickoffType.FIRST_BASE_FULL_SPIN:
				case LanvaLix.Baseball.PickoffType.FIRST_BASE_THREE_SIXTY_FORM_JUKE:
				case LanvaLix.Baseball.PickoffType.POST_FIRST_BASE_SPIN:
					return 1;
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_FAKE_THROW:
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_SPIN:
				case LanvaLix.Baseball.PickoffType.SECOND_BASE_BREAK_BUT_STAY:
					return 2;
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_MOVE:
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_SPIN:
				case LanvaLix.Baseball.PickoffType.SEAL_OFF_BREAK_BUT_STAY:
					return 3;
			}

			return 0;
		}

		/// <summary>
		/// Compares Id with the other event's Id as seen through IDatabaseIdEvent; an event without
		/// that interface is compared against null.
		/// </summary>
		public bool Equals(Games.IReadOnlyPickOffEvent? other)
		{
			return Id == (other as Games.IDatabaseIdEvent)?.Id;
		}

		public  bool Equals(MultiGamePickOffEvent? other)
		{
			return Id == other?.Id;
		}

		/// <summary>
		/// Only another MultiGamePickOffEvent can be equal here, because any other object arrives
		/// at the typed overload as null.
		/// </summary>
		public override bool Equals(object? obj)
		{
			return Equals(obj as MultiGamePickOffEvent);
		}

		/// <summary>
		/// Hashes the same Id that decides equality, so events that are equal share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
