/*
 * Wraps a multi-game at-bat event for chart display. The constructor works out a pitch location
 * and the two ends of a hit-fall line once, from the event and its at-bat. Visual positions,
 * visibility, selection, group and disabled state stay settable afterwards. Clone builds a fresh
 * wrapper from the same event, which recomputes the derived values, and then copies only the
 * settable state across.
 */
using Avalonia;
using ReactiveUI;
using Splat;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Math = System.Math;

namespace Pelberia.Baseball.Core.UIModel
{
	public class AtBatEventEx : ReactiveObject, IAtBatEventEx
	{
		private AtBatEventEx(IMultiGameAtBatEvent atBatEvent)
		{
			AtBatEvent = atBatEvent;

			// Only pitch events get positions and hit flags; every other event type keeps the
			// defaults, which are false and zero points.
			if (atBatEvent.AtBatEventType == AtBatEventType.Pitch)
			{

				HasPosition = atBatEvent.HasPosition;
				if (HasPosition)
				{
					Position = new Point(atBatEvent.PositionX, atBatEvent.PositionY);
				}

				var hitfall = atBatEvent.Result.IsHit() ? new Point(atBatEvent.AtBat.HitFallPositionX, atBatEvent.AtBat.HitFallPositionY) : default(Point);
				var fieldpos = atBatEvent.Result.IsHit() ? new Point(atBatEvent.AtBat.FieldPositionX, atBatEvent.AtBat.FieldPositionY) : default(Point);

				// In the old format with a bat bounce, the line runs from the field position to
				// the fall point. When the field position is zero, the line starts at the origin
				// instead.
				if (IsOldFieldPositionFormat && atBatEvent.AtBat.HitTrajectory == HitTrajectory.BatBounce)
				{
					if (fieldpos == default)
					{
						HitFallPositionStart = fieldpos;
						HitFallPosition = hitfall;
					}
					else
					{
						HitFallPosition = fieldpos;
						HitFallPositionStart = hitfall;
					}
				}
				else
				{
					// The line starts at the origin and ends at the fall point. When the fall
					// point is zero and the field position is not, it ends at the field position.
					HitFallPositionStart = new Point(0, 0);
					if (hitfall == default && fieldpos != default)
					{
						HitFallPosition = fieldpos;
					}
					else
					{
						HitFallPosition = hitfall;
					}
				}
				// HasHitFallPosition uses this event's own result, while IsHit and IsOut use the
				// at-bat's result.
				HasHitFallPosition = atBatEvent.Result.IsHit();
				IsHit = atBatEvent.AtBat.Result.IsHit();
				IsOut = atBatEvent.AtBat.Result.IsOut();
			}
		}

		public IMultiGameAtBatEvent AtBatEvent { get; }

		public Point Position { get; }
		public RelativePoint VisualPosition { get; set; }

		public bool IsVisible { get; set; }
		public bool HasPosition { get; }

		public Point HitFallPosition { get; }
		public RelativePoint VisualHitFallPosition { get; set; }

		public Point HitFallPositionStart { get; }
		public RelativePoint VisualHitFallPositionStart { get; set; }

		public bool HasHitFallPosition { get; }

		public bool IsHit { get; }
		public bool IsOut { get; }

		public bool IsDisabled => DisabledState != AtBatEventDisabledState.None;

		public bool IsSelected { get; set; }

		public PitchGroup Group { get; set; }

		public bool IsOldFieldPositionFormat => AtBat.CheckIsOldFieldPositionFormat(AtBatEvent.AtBat);

		public AtBatEventDisabledState DisabledState { get; set; }

		public static AtBatEventEx Create(IMultiGameAtBatEvent atBatEvent)
		{
			return new AtBatEventEx(atBatEvent);
		}

		public IAtBatEventWrapper Clone()
		{
			var clone = new AtBatEventEx(AtBatEvent)
			{
				IsVisible = IsVisible,
				DisabledState = DisabledState,
				VisualHitFallPosition = VisualHitFallPosition,
				VisualHitFallPositionStart = VisualHitFallPositionStart,
				VisualPosition = VisualPosition,
				IsSelected = IsSelected,
				Group = Group
			};

			return clone;
		}
	}
}
