/*
 * Lets users filter at-bat events by the accuracy of fielders' throws. There is one facet for each
 * ThrowAccuracy value except Unknown and NoThrow, built once at construction and left unchanged
 * because the CreateFacets override is empty. Summary and ShortSummary render the selection with
 * localized labels. The selection is written to and read from the FielderThrowAccuracies entry of
 * the persisted state. The predicate checks each event against the shared filter's mode and its
 * selected fielder ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderThrowAccuracyFilter : DataFilterValueFacetGroup<ThrowAccuracy>
{
    private readonly DataFilter _dataFilter;

    internal FielderThrowAccuracyFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));
        _dataFilter = dataFilter;
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, ThrowAccuracy>(IsFiltered));
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    /// <summary>
    /// Starts with a newline and uses the long labels. With OnTarget and High selected, it reads
    /// "\n&lt;title&gt;: &lt;OnTarget&gt;, &lt;High&gt;".
    /// </summary>
    public override string Summary
        => "\n" + Resources.Model.MultiGame.DataFilter.FieldersThrowAccuracy + ": " +
           string.Join(", ", Selected.Select(s => EnumToString(s, false)));

    public override string ShortSummary
        => string.Join(", ", Selected.Select(s => EnumToString(s)));

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    /// <summary>
    /// isShort only changes the OnTarget and NotOnTarget labels; the four directional values use
    /// the same label either way. Unknown and NoThrow throw here, but they are never offered as
    /// facets.
    /// </summary>
    private string EnumToString(ThrowAccuracy value, bool isShort = true)
        => value switch
        {
            ThrowAccuracy.OnTarget => isShort
                ? Resources.Model.MultiGame.DataFilter.OnTargetAbbr
                : Resources.Model.MultiGame.DataFilter.OnTarget,
            ThrowAccuracy.NotOnTarget => isShort
                ? Resources.Model.MultiGame.DataFilter.NotOnTargetAbbr
                : Resources.Model.MultiGame.DataFilter.NotOnTarget,
            ThrowAccuracy.WideLeft => Resources.Model.MultiGame.DataFilter.Left,
            ThrowAccuracy.WideRight => Resources.Model.MultiGame.DataFilter.Right,
            ThrowAccuracy.High => Resources.Model.MultiGame.DataFilter.High,
            ThrowAccuracy.Low => Resources.Model.MultiGame.DataFilter.Low,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
        bool preserveSelection = false)
    {
    }

    protected override IEnumerable<ThrowAccuracy> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => EnumHelper.GetValues<ThrowAccuracy>()
            .Except([
                ThrowAccuracy.Unknown,
                ThrowAccuracy.NoThrow
            ]);

    protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
        // Replaces the current selection with the stored accuracies.
        SelectFrom(source.State.FielderThrowAccuracies);
    }

    protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
        selectionState.FielderThrowAccuracies = Selected.ToArray();
    }

    /// <summary>
    /// ThrowAccuracies is tested with HasFlag, so one fielder can hold several accuracy flags at
    /// once. In All mode every event yields true. Otherwise the result is true only when no fielder
    /// (or, if fielders are selected, no selected fielder) carries the value. For example, with
    /// value High, no selected fielders and one fielder holding High|WideLeft, Any is true and the
    /// method returns false.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, ThrowAccuracy value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));

        if (_dataFilter.Mode == DataFilterMode.All)
            return true;

        return SelectedFielderIds.IsEmpty()
            ? !atBatEvent.Fielders.Any(f => f.ThrowAccuracies.HasFlag(value))
            : !atBatEvent.Fielders.Any(f => SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) &&
                                            f.ThrowAccuracies.HasFlag(value));
    }
}
