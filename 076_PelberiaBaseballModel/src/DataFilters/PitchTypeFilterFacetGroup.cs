using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text.Json;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Base for one pitch type's range facets within a metric filter. A group is empty unless selected,
/// so an unselected group never narrows the pitch list.
/// </summary>
public abstract partial class PitchTypeFilterFacetGroup<T> : SelectableRangeFilterFacetGroup<T> 
    where T : struct, IEquatable<T>, IComparable<T>
{
    protected PitchTypeFilterFacetGroup(PitchTypeFilterBase<T> parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(selected)
    {
        Parent = parent;
        PitchType = filterPitchType;
    }

    public PitchTypeFilterBase<T> Parent { get; }
    public FilterPitchTypeOptions PitchType { get; }
    public override bool IsEmpty => !IsSelected;

    /// <summary>
    /// The long name is followed by a space only when it is non-empty, so None yields just the
    /// range summary with no leading space.
    /// </summary>
    public override string Summary => EnumToString(PitchType, false) + (EnumToString(PitchType, false).Length > 0 ? " " : string.Empty) + base.ShortSummary;
    public override string ShortSummary => EnumToString(PitchType) + (base.ShortSummary.Length > 0 ? " " : string.Empty) + base.ShortSummary;

    /// <summary>
    /// Maps a pitch type to its short code or long label from the resource strings. The aggregate
    /// options (All and the All* groups) return the same text in both forms. Values with no case
    /// fall back to the enum name.
    /// </summary>
    public static string EnumToString(FilterPitchTypeOptions value, bool isShort = true)
    {
        switch (value)
        {
            case FilterPitchTypeOptions.None:
                return string.Empty;
            case FilterPitchTypeOptions.Unknown:
                return isShort ? DataFilter.UN : DataFilter.Unknown;
            case FilterPitchTypeOptions.Changeup:
                return isShort ? DataFilter.CH : DataFilter.Changeup;
            case FilterPitchTypeOptions.Curveball:
                return isShort ? DataFilter.CB : DataFilter.Curveball;
            case FilterPitchTypeOptions.Cutter:
                return isShort ? DataFilter.CFPT : DataFilter.Cutter;
            case FilterPitchTypeOptions.Eephus:
                return isShort ? DataFilter.EP : DataFilter.EephusPitch;
            case FilterPitchTypeOptions.Fastball:
                return isShort ? DataFilter.FB : DataFilter.Fastball;
            case FilterPitchTypeOptions.Forkball:
                return isShort ? DataFilter.FO : DataFilter.Forkball;
            case FilterPitchTypeOptions.FastballFourSeam:
                return isShort ? DataFilter.FF : DataFilter.FourSeam;
            case FilterPitchTypeOptions.KnuckleCurve:
                return isShort ? DataFilter.KC : DataFilter.KnuckleCurve;
            case FilterPitchTypeOptions.Knuckleball:
                return isShort ? DataFilter.KN : DataFilter.Knuckleball;
            case FilterPitchTypeOptions.Screwball:
                return isShort ? DataFilter.SC : DataFilter.Screwball;
            case FilterPitchTypeOptions.Sinker:
                return isShort ? DataFilter.SI : DataFilter.Sinker;
            case FilterPitchTypeOptions.Slider:
                return isShort ? DataFilter.SL : DataFilter.Slider;
            case FilterPitchTypeOptions.Slurve:
                return isShort ? DataFilter.SV : DataFilter.Slurve;
            case FilterPitchTypeOptions.Sweeper:
                return isShort ? DataFilter.ST : DataFilter.Sweeper;
            case FilterPitchTypeOptions.Splitter:
                return isShort ? DataFilter.SFPT : DataFilter.Splitter;
            case FilterPitchTypeOptions.FastballTwoSeam:
                return isShort ? DataFilter.FT : DataFilter.TwoSeam;
            case FilterPitchTypeOptions.AutomaticBall:
                return isShort ? DataFilter.AB : DataFilter.AutomaticBall;
            case FilterPitchTypeOptions.IntentionalBall:
                return isShort ? DataFilter.IN : DataFilter.IntentionalBall;
            case FilterPitchTypeOptions.Pitchout:
                return isShort ? DataFilter.PO : DataFilter.Pitchout;
            case FilterPitchTypeOptions.Riseball:
                return isShort ? DataFilter.RB : DataFilter.Riseball;
            case FilterPitchTypeOptions.DropBall:
                return isShort ? DataFilter.DB : DataFilter.DropBall;
            case FilterPitchTypeOptions.BackdoorCurve:
                return isShort ? DataFilter.BC : DataFilter.BackdoorCurve;
            case FilterPitchTypeOptions.DropCurve:
                return isShort ? DataFilter.DC : DataFilter.DropCurve;
            case FilterPitchTypeOptions.OffSpeed:
                return isShort ? DataFilter.OS : DataFilter.OffSpeed;
            case FilterPitchTypeOptions.All:
                return DataFilter.All;
            case FilterPitchTypeOptions.AllExcludingUnknown:
                return DataFilter.AllExcludingUnknown;
            case FilterPitchTypeOptions.AllFastballs:
                return DataFilter.AllFastballs;
        case FilterPitchTypeOptions.AllBreakingBalls:
                return DataFilter.AllBreakingBalls;
            case FilterPitchTypeOptions.AllOffSpeed:
                return DataFilter.AllOffSpeed;
            default:
                return value.ToString();
        }
    }

    /// <summary>
    /// Facets are built only from pitches of this group's type. Count excludes pitches whose metric
    /// is treated as missing, so a pitch with no reading for the metric is not counted even though
    /// its type matches. A null item list gives a count of zero.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection)
    {
        items = items?.Where(p => PitchType.ContainsPitchType(p.PitchType));
        base.CreateFacets(items, preserveSelection);
        Count = items?.Count(v => !IsFilteredByType(v)) ?? 0;
    }

    /// <summary>
    /// A pitch is filtered when its type does not match or when its metric value counts as missing
    /// for this group.
    /// </summary>
    protected virtual bool IsFilteredByType(IMultiGameAtBatEvent item) => 
        !PitchType.ContainsPitchType(item.PitchType) || IsExcludedFromMetricCount(item);

    protected virtual bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => false;

    /// <summary>
    /// The type and missing-metric check runs before the range check, so a pitch with a missing
    /// metric is filtered even when the ranges would let it through.
    /// </summary>
    public override bool IsFiltered(IMultiGameAtBatEvent item)
    {
        ArgumentNullException.ThrowIfNull(item);

        if (IsFilteredByType(item))
        {
            return true;
        }

        return base.IsFiltered(item);
    }

    /// <summary>
    /// Unlike CreateFacets, this counts items without a null check, so items must not be null here.
    /// Auto-selection from facets is suppressed while the internal state update runs.
    /// </summary>
    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        base.UpdateState(items);
        Count = items.Count(v => !IsFilteredByType(v));
        SuppressAutoSelectFromFacets(() => UpdateStateInternal(items));
    }
    
    /// <summary>
    /// Example: "Slider: 1.2-3.4".
    /// </summary>
    public override string ToString() => $"{PitchType}: {Minimum}-{Maximum}";
}
