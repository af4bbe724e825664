/*
 * Filters at-bat events by catcher pop time using a TimeSpan range filter. When the DataFilter
 * mode filters bullpen sessions, those events are dropped. While a range is selected, pop times
 * that FilterMetricTimeSpans marks as excluded are dropped too. The remaining events go to the
 * base range check, which reads each event's value through SelectPitchValue. Excluded pop times
 * are also left out of the min/max search and the filtered count. Facet labels show the bounds in
 * seconds, with the lower bound rounded down and the upper bound rounded up. Selections persist in
 * DataFilterSelectionState.CatcherPopTime.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class CatcherPopTimeFilter : SelectableRangeFilterBase<TimeSpan>
{
    private readonly DataFilter _dataFilter;

    internal override double CalcAverage(IEnumerable<TimeSpan> values)
    {
        return 0.0;
    }

    public CatcherPopTimeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;
    }

    /// <summary>
    /// Default upper bound handed to the base class: 100 seconds.
    /// </summary>
    protected override TimeSpan DefaultMaxValue => TimeSpan.FromSeconds((double)100);

    public override string Summary
    {
        get
        {
            // An empty filter adds nothing to a summary. Otherwise the localized label is prefixed
            // to the base summary on a new line.
            if (!IsEmpty)
            {
                return $"\n{Resources.Model.MultiGame.DataFilter.CatcherPopTime}: {base.Summary}";
            }
            return String.Empty;
        }
    }

    internal override RangeFilterFacet<TimeSpan> CreateFacet(TimeSpan minimum, TimeSpan maximum)
    {
        return new CatcherPopTimeFacet(this, minimum, maximum);
    }

    protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<TimeSpan>[] values)
    {
        selectionState.CatcherPopTime = values;
    }

    protected override RangeData<TimeSpan>[] LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.CatcherPopTime;
    }

    internal override TimeSpan SelectPitchValue(IMultiGameAtBatEvent atBatEvent)
    {
        return atBatEvent.CatcherPopTime;
    }

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        if (items == null) return null;

        // Excluded pop times are dropped here so they cannot become the range's minimum or
        // maximum.
        return items.Where(p => !FilterMetricTimeSpans.IsExcluded(p.CatcherPopTime));
    }

    private sealed class CatcherPopTimeFacet : RangeFilterFacet<TimeSpan>
    {
        internal CatcherPopTimeFacet(CatcherPopTimeFilter parent, TimeSpan minimum, TimeSpan maximum)
            : base(parent, minimum, maximum)
        {
        }

        /// <summary>
        /// The label is "min-max" in seconds. For example, bounds of 1.9567 s and 2.0411 s give
        /// "1.95-2.05", so the label always covers the real range. Assigning to Name has no effect.
        /// </summary>
        public override string Name
        {
            get
            {
                return String.Join("-", new string[2]
                {
                    FormatMin(Minimum),
                    FormatMax(Maximum)
                });
            }
            set
            {
            }
        }

        /// <summary>
        /// Converts the value to milliseconds as a decimal, so 1.95 s becomes 1950.
        /// </summary>
        protected override decimal ConvertToDecimal(TimeSpan value)
        {
            return Convert.ToDecimal(value.TotalMilliseconds);
        }
    }

    public static string FormatMin(TimeSpan value)
    {
        if (value == TimeSpan.Zero)
            return "--";
        // Rounds down to two decimals. For example, 1.9567 s becomes 1.95, which prints as "1.95".
        // A zero value shows "--".
        var lowestValue = Math.Floor(value.TotalMilliseconds / 10.0) / 100.0;
        return lowestValue.ToString("F2");
    }

    public static string FormatMax(TimeSpan value)
    {
        if (value == TimeSpan.Zero)
            return "--";
        // Rounds up to two decimals, so 1.9511 s becomes 1.96 and prints as "1.96".
        var highestValue = Math.Ceiling(value.TotalMilliseconds / 10.0) / 100.0;
        // F2 formatting without a provider uses the current culture's decimal separator.
        return highestValue.ToString("F2");
    }

    public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // The session check comes first, so bullpen events are removed even when no range is
        // selected.
        if (IsPracticeSessionExcluded(atBatEvent))
        {
            return true;
        }

        // Excluded pop times are removed only while a range is selected. With no selection, they
        // fall through to the base check.
        if (!IsEmpty)
        {
            if (FilterMetricTimeSpans.IsExcluded(atBatEvent.CatcherPopTime))
            {
                return true;
            }
        }
        return base.IsFiltered(atBatEvent);
    }

    private bool IsPracticeSessionExcluded(IMultiGameAtBatEvent atBatEvent)
    {
        // Only bullpen is checked here, whereas the blocks and throws filters also exclude batting
        // practice.
        return _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Bullpen);
    }

    protected override bool ExcludeFromFilteredCount(IMultiGameAtBatEvent atBatEvent)
    {
        // Uses the same exclusions as IsFiltered, except that the pop-time exclusion applies even
        // when no range is selected.
        return IsPracticeSessionExcluded(atBatEvent) || FilterMetricTimeSpans.IsExcluded(atBatEvent.CatcherPopTime);
    }
}
