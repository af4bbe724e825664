/*
 * Filters multi-game at-bat events by where a pitch falls within its at-bat, using each pitch's
 * DisplayIndex as an integer facet value, plus an AllLastPitches flag that lets every final pitch
 * of an at-bat through. The flag is carried alongside the base facet selection in summaries,
 * emptiness, saved selection state and snapshot state, so each of those paths has to handle it.
 * When no events are supplied, facets default to indexes 1 through 12.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchSequenceFilter : DataFilterValueFacetGroup<int>
{
    internal PitchSequenceFilter()
    {
        // Each pitch is bucketed by its DisplayIndex, and the subscription keeps anything bound to
        // ShortSummary current whenever the facet selection changes.
        Init(pitch => pitch.DisplayIndex);

        Selected.Changed
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    private bool _allLastPitches;

    public bool AllLastPitches
    {
        get => _allLastPitches;
        set
        {
            if (_allLastPitches == value)
                return;

            _allLastPitches = value;

            // IsEmpty and ShortSummary both read the flag, so they are notified as well; IsChanged
            // is only raised when _state is non-null.
            this.RaisePropertyChanged(nameof(AllLastPitches));
            this.RaisePropertyChanged(nameof(IsEmpty));
            this.RaisePropertyChanged(nameof(ShortSummary));

            if (_state != null)
                this.RaisePropertyChanged(nameof(IsChanged));
        }
    }

    public override string Summary
        => $"\n{DataFilterResources.Pitch_Sequence}: {(AllLastPitches ? $"{DataFilterResources.AllLastPitches} " : string.Empty)}{base.Summary}";

    /// <summary>
    /// A comma is added only when both the flag label and the facet summary are present. For
    /// example, with the flag set and a base of "1, 2", the result is the label, a comma, then "1,
    /// 2"; with the flag set and no facets, it is the label alone.
    /// </summary>
    public override string ShortSummary
        => $"{(AllLastPitches ? DataFilterResources.AllLastPitches : string.Empty)}{(AllLastPitches && base.ShortSummary.Length > 0 ? ", " : string.Empty)}{base.ShortSummary}";

    public override bool IsEmpty
        => base.IsEmpty && !_allLastPitches;

    public override void Reset()
    {
        base.Reset();

        AllLastPitches = false;
    }

    public override bool IsFiltered(IMultiGameAtBatEvent item)
    {
        ModelContract.RequiresArgumentNotNull(item != null, nameof(item));

        if (item.AtBatEventType != AtBatEventType.Pitch)
            return true;

        // With the flag set, a last pitch always passes, and any other pitch is filtered out when
        // no index facet is selected. This check uses base.IsEmpty because the overridden IsEmpty
        // already counts the flag.
        if (_allLastPitches)
        {
            if (item.IsLastPitchInAtBat)
                return false;

            if (base.IsEmpty)
                return true;
        }

        return base.IsFiltered(item);
    }

    public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState()
        => new PitchSequenceFilterState(this);

    private sealed class PitchSequenceFilterState(PitchSequenceFilter filter)
        : FilterFacetGroupState<IMultiGameAtBatEvent>(filter)
    {
        /// <summary>
        /// Captured when the snapshot is taken, so a later change to the filter's flag shows up as
        /// a difference in IsChanged.
        /// </summary>
        private bool AllLastPitches { get; } = filter.AllLastPitches;

        public override bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group)
        => ((PitchSequenceFilter)group).AllLastPitches != AllLastPitches || base.IsChanged(group);

        public override void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group)
        {
            ((PitchSequenceFilter)group).AllLastPitches = AllLastPitches;
            base.RestoreState(group);
        }
    }

    public override IValueFilterFacet<IMultiGameAtBatEvent, int> GetFacet(int model)
    {
        if (model <= 0)
            throw new ArgumentOutOfRangeException(nameof(model), model, "Value must be greater than 0.");

        return base.GetFacet(model);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState == null)
            throw new ArgumentNullException(nameof(selectionState));

        selectionState.PitchSequences = [.. Selected];
        selectionState.AllLastPitches = AllLastPitches;
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        // Facets are rebuilt from the default 1 to 12 range before selecting, so the saved indexes
        // have facets to match; the flag is applied last.
        CreateFacets(null, false);

        SelectFrom(source.State.PitchSequences);

        AllLastPitches = source.State.AllLastPitches;
    }

    protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        var pitches = items?.Where(p => p.AtBatEventType == AtBatEventType.Pitch).ToArray() ?? [];

        if (pitches.Any())
        {
            var min = pitches.Min(p => p.DisplayIndex);
            var max = pitches.Max(p => p.DisplayIndex);

            // Covers every index from the lowest to the highest pitch. For example, DisplayIndex
            // values 2 through 5 give Range(2, 4), which yields 2, 3, 4, 5.
            return Enumerable.Range(min, max - min + 1);
        }
        else
        {
            return Enumerable.Range(DefaultMin, DefaultMax);
        }
    }

    public const int DefaultMin = 1;
    public const int DefaultMax = 12;

    public override void CreateFacets(IEnumerable<int>? values, bool preserveSelection = false)
    => base.CreateFacets(values ?? Enumerable.Range(DefaultMin, DefaultMax), preserveSelection);
}
