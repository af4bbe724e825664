using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	/// <summary>
	/// Read-only fielder involvement in a play. Nothing here sets the properties, so they keep
	/// their default values.
	/// </summary>
	public class ReadOnlyFielder : IReadOnlyFielder
	{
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
