/*
 * Chooses a clip length for an event from its type, at-bat result, pitch result and base-running
 * moves, ranked from ultra-short (4) to ultra-long (15).
 */
using System;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
	public static class NonD1EventDurationCalculator
	{
		private const int UltraShortClipDuration = 4;
		private const int ShortClipDuration = 6;
		private const int LongClipDuration = 12;
		public const int UltraLongClipDuration = 15;

		public static int CalculateEventDuration(AtBatEventType atBatEventType, AtBatResult atBatResult, bool isPitch, PitchResult pitchResult, Tuple<BaseRunningType, bool>[] baseRunnings)
		{
			if (atBatEventType == AtBatEventType.PickOffAttempt || atBatEventType == AtBatEventType.PickOff)
			{
				return ShortClipDuration;
			}

			if (atBatEventType == AtBatEventType.PickOffError)
			{
				return LongClipDuration;
			}

			// With runners moving, a walk where every move is a Walk gets 4 and any other walk
			// gets 12. A strikeout gets 12. Otherwise, a hit pitch ending in a triple, an out, or
			// a runner out or flagged gets 15, else 12.
			if (baseRunnings.Any())
			{
				if (atBatResult.IsWalk())
				{
					return baseRunnings.All(br => br.Item1 == BaseRunningType.Walk) ? UltraShortClipDuration : LongClipDuration;
				}

				if (atBatResult.IsStrikeout())
				{
					return baseRunnings.Any() ? LongClipDuration : UltraShortClipDuration;
				}

				return isPitch && pitchResult.IsHit() &&
						(atBatResult == AtBatResult.Triple ||
						 atBatResult.IsOut() ||
						 baseRunnings.Any(br => br.Item1.IsOut() || br.Item2))
					? UltraLongClipDuration
					: LongClipDuration;
			}

			// With no base running, a hit pitch gets 15 if the batter is out and 12 otherwise, and
			// everything else gets 4.
			return isPitch && pitchResult.IsHit() ? atBatResult.IsOut() ? UltraLongClipDuration : LongClipDuration : UltraShortClipDuration;
		}
	}
}
