using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	/// <summary>
	/// Read-only fielder involvement in a play, read from one touch of the event. The touch does
	/// not name its neighbours, so the previous and next fielder positions keep their defaults.
	/// </summary>
	public class ReadOnlyFielder : IReadOnlyFielder
	{
		public ReadOnlyFielder(IReadOnlyGamePlayer? fielder, DataContracts.Source.Touch touch)
		{
			Fielder = fielder;
			TouchOrder = touch.TouchOrder;
			if (touch.Fielded != null)
			{
				FieldingType = (FieldingType)touch.Fielded.Type;
				FieldingDirections = GameEventsBuilder<Games.Game, DataContracts.BatballEventEntity>.BuildFielderMovement(touch.Fielded.Movement);
				FieldingExtraEfforts = GameEventsBuilder<Games.Game, DataContracts.BatballEventEntity>.BuildFielderExtraEffort(touch.Fielded.ExtraEffort);
			}
			if (touch.Thrown != null)
			{
				// Only the bases and home map; other throw targets keep the default location.
				if (touch.Thrown.ThrowToBase <= LanvaLix.Baseball.Consolidated.Source.RunnerLocation.Off)
					ThrowToBase = (RunnerLocation)touch.Thrown.ThrowToBase;
				ThrowTypes = touch.Thrown.ThrowTypes.Convert();
				ThrowAccuracies = touch.Thrown.LegacyThrowAccuracies.Convert();
			}
		}

		public IReadOnlyGamePlayer? Fielder { get; }

		public int TouchOrder { get; }

		public FieldPosition PreviousFielderPosition { get; }

		public FieldPosition NextFielderPosition { get; }

		public RunnerLocation ThrowToBase { get; }

		public ThrowAccuracy ThrowAccuracies { get; }
		public ThrowType ThrowTypes { get; }

		public FieldingType FieldingType { get; }

		public FieldingDirections FieldingDirections { get; }

		public FieldingExtraEfforts FieldingExtraEfforts { get; }
	}
}
