/*
 * Provides the facet group that limits a range filter over a pitch metric of type T to one
 * pitch-type option. Each group keeps its owning filter and its pitch-type option. Before the base
 * range-facet logic sees any events, the group drops those whose pitch type the option does not
 * contain. IsFiltered checks pitch type and the IsExcludedFromMetricCount hook first, and only
 * then runs the base range check. Subclasses in this document supply the metric through
 * SelectPitchValue, limit which events feed the minimum and maximum through GetItemsForMinMax, and
 * mark unusable readings through IsExcludedFromMetricCount. Summaries put the pitch-type label in
 * front of the base short summary.
 */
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
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract partial class PitchTypeFilterFacetGroup<T> : SelectableRangeFilterFacetGroup<T> 
    where T : struct, IEquatable<T>, IComparable<T>
{
    /// <summary>
    /// The selected flag goes to the base class; the parent filter and the pitch-type option are
    /// fixed for the life of the group.
    /// </summary>
    protected PitchTypeFilterFacetGroup(PitchTypeFilterBase<T> parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(selected)
    {
        Parent = parent;
        PitchType = filterPitchType;
    }

    public PitchTypeFilterBase<T> Parent { get; }
    public FilterPitchTypeOptions PitchType { get; }
    /// <summary>
    /// The group counts as empty whenever it is not selected, whatever its range.
    /// </summary>
    public override bool IsEmpty => !IsSelected;

    /// <summary>
    /// Starts with the long label and adds a space only when that label has text. For None the
    /// label is empty, so the result is just the base short summary with no leading space.
    /// </summary>
    public override string Summary => EnumToString(PitchType, false) + (EnumToString(PitchType, false).Length > 0 ? " " : string.Empty) + base.ShortSummary;
    /// <summary>
    /// Starts with the short label and adds a space only when the base short summary has text. For
    /// example, Slider with an empty base summary gives just "SL" without a trailing space.
    /// </summary>
    public override string ShortSummary => EnumToString(PitchType) + (base.ShortSummary.Length > 0 ? " " : string.Empty) + base.ShortSummary;

    /// <summary>
    /// Maps each option to a localized resource string; isShort picks the abbreviation over the
    /// full name. None always gives an empty string.
    /// </summary>
    public static string EnumToString(FilterPitchTypeOptions value, bool isShort = true)
    {
        switch (value)
        {
            case FilterPitchTypeOptions.None:
                return string.Empty;
            case FilterPitchTypeOptions.Unknown:
                return isShort ? DataFilterResources.UN : DataFilterResources.Unknown;
            case FilterPitchTypeOptions.Changeup:
                return isShort ? DataFilterResources.CH : DataFilterResources.Changeup;
            case FilterPitchTypeOptions.Curveball:
                return isShort ? DataFilterResources.CB : DataFilterResources.Curveball;
            case FilterPitchTypeOptions.Cutter:
                return isShort ? DataFilterResources.CFPT : DataFilterResources.Cutter;
            case FilterPitchTypeOptions.Eephus:
                return isShort ? DataFilterResources.EP : DataFilterResources.EephusPitch;
            case FilterPitchTypeOptions.Fastball:
                return isShort ? DataFilterResources.FB : DataFilterResources.Fastball;
            case FilterPitchTypeOptions.Forkball:
                return isShort ? DataFilterResources.FO : DataFilterResources.Forkball;
            case FilterPitchTypeOptions.FastballFourSeam:
                return isShort ? DataFilterResources.FF : DataFilterResources.FourSeam;
            case FilterPitchTypeOptions.KnuckleCurve:
                return isShort ? DataFilterResources.KC : DataFilterResources.KnuckleCurve;
            case FilterPitchTypeOptions.Knuckleball:
                return isShort ? DataFilterResources.KN : DataFilterResources.Knuckleball;
            case FilterPitchTypeOptions.Screwball:
                return isShort ? DataFilterResources.SC : DataFilterResources.Screwball;
            case FilterPitchTypeOptions.Sinker:
                return isShort ? DataFilterResources.SI : DataFilterResources.Sinker;
            case FilterPitchTypeOptions.Slider:
                return isShort ? DataFilterResources.SL : DataFilterResources.Slider;
            case FilterPitchTypeOptions.Slurve:
                return isShort ? DataFilterResources.SV : DataFilterResources.Slurve;
            case FilterPitchTypeOptions.Sweeper:
                return isShort ? DataFilterResources.ST : DataFilterResources.Sweeper;
            case FilterPitchTypeOptions.Splitter:
                return isShort ? DataFilterResources.SFPT : DataFilterResources.Splitter;
            case FilterPitchTypeOptions.FastballTwoSeam:
                return isShort ? DataFilterResources.FT : DataFilterResources.TwoSeam;
            case FilterPitchTypeOptions.AutomaticBall:
                return isShort ? DataFilterResources.AB : DataFilterResources.AutomaticBall;
            case FilterPitchTypeOptions.IntentionalBall:
                return isShort ? DataFilterResources.IN : DataFilterResources.IntentionalBall;
            case FilterPitchTypeOptions.Pitchout:
                return isShort ? DataFilterResources.PO : DataFilterResources.Pitchout;
            case FilterPitchTypeOptions.Riseball:
                return isShort ? DataFilterResources.RB : DataFilterResources.Riseball;
            case FilterPitchTypeOptions.DropBall:
                return isShort ? DataFilterResources.DB : DataFilterResources.DropBall;
            case FilterPitchTypeOptions.BackdoorCurve:
                return isShort ? DataFilterResources.BC : DataFilterResources.BackdoorCurve;
            case FilterPitchTypeOptions.DropCurve:
                return isShort ? DataFilterResources.DC : DataFilterResources.DropCurve;
            case FilterPitchTypeOptions.OffSpeed:
                return isShort ? DataFilterResources.OS : DataFilterResources.OffSpeed;
            // The aggregate options have a single string, so isShort does not change their text.
            case FilterPitchTypeOptions.All:
                return DataFilterResources.All;
            case FilterPitchTypeOptions.AllExcludingUnknown:
                return DataFilterResources.AllExcludingUnknown;
            case FilterPitchTypeOptions.AllFastballs:
                return DataFilterResources.AllFastballs;
        case FilterPitchTypeOptions.AllBreakingBalls:
                return DataFilterResources.AllBreakingBalls;
            case FilterPitchTypeOptions.AllOffSpeed:
                return DataFilterResources.AllOffSpeed;
            // Any option not listed above falls back to its enum name.
            default:
                return value.ToString();
        }
    }

    /// <summary>
    /// A null items gives a null sequence here, so the base still receives null and Count becomes
    /// 0. The filtered sequence is lazy, so both the base call and the count below enumerate it.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection)
    {
        items = items?.Where(p => PitchType.ContainsPitchType(p.PitchType));
        base.CreateFacets(items, preserveSelection);
        // The items here already match the pitch type, so only the metric hook can remove events
        // from the count. For example, 10 matching events with 2 unusable readings give Count 8.
        Count = items?.Count(v => !IsFilteredByType(v)) ?? 0;
    }

    /// <summary>
    /// An event is filtered by type if its pitch type is outside the option or its reading is
    /// excluded by the subclass hook.
    /// </summary>
    protected virtual bool IsFilteredByType(IMultiGameAtBatEvent item) => 
        !PitchType.ContainsPitchType(item.PitchType) || IsExcludedFromMetricCount(item);

    /// <summary>
    /// By default no event is excluded from the count.
    /// </summary>
    protected virtual bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => false;

    /// <summary>
    /// Checks type and metric exclusion first, so an event of another pitch type comes back as
    /// filtered without reaching the base range check.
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
    /// Unlike CreateFacets, the items here are not filtered by pitch type beforehand, so the count
    /// below applies both the type check and the metric check.
    /// </summary>
    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        base.UpdateState(items);
        Count = items.Count(v => !IsFilteredByType(v));
        // The internal state update runs inside SuppressAutoSelectFromFacets, after the base
        // update and the recount.
        SuppressAutoSelectFromFacets(() => UpdateStateInternal(items));
    }
    
    /// <summary>
    /// Gives the enum name and the current range, for example "Slider: 1.5-6.2".
    /// </summary>
    public override string ToString() => $"{PitchType}: {Minimum}-{Maximum}";
}
