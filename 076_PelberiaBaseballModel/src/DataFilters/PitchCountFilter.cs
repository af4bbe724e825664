using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Model.DataFilters;
/// <summary>
/// Filter pitch count  -- how many pitches has had the
/// pitchers pitched in the at bat at the time the at bat
/// occurred. 
/// </summary>
public sealed class PitchCountFilter : RangeFilterBase<int> {
	/// <summary>
	/// The default upper bound of the range is 200 pitches.
	/// </summary>
	protected override int DefaultMaxValue => 200;

	public override string Summary {
		// A leading "\n" puts this summary on its own line, for example "\nPitch Count: " followed
		// by the range text.
		get => string.Concat("\n", Resources.Model.MultiGame.DataFilter.Pitch_Count, ": ", base.Summary);
	}

	protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<int>[] values) {
		selectionState.PitchCountRanges = values;
	}

	protected override RangeData<int>[] LoadFromInternal(IDataFilterSelectionSource source) {
		return source.State.PitchCountRanges;
	}

	internal override int SelectPitchValue(IMultiGameAtBatEvent atBatEvent) {
		// Uses the pitcher's total after the event, so a first pitch counts as 1 and not 0.
		return atBatEvent.TotalPitcherPitchesAfter;
	}

	internal override double CalcAverage(IEnumerable<int> values) {
		return 0; // not implemented
	}

}
