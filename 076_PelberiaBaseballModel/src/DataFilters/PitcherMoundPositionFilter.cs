/*
 * Filters at-bat events by where the pitcher stands on the rubber, with one facet for each
 * MoundPosition except Unknown. The constructor registers IsFiltered and builds the fixed facets.
 * ShortSummary listeners are notified when the selection changes, and the selection is saved to
 * and loaded from PitcherMoundPositions. The shared DataFilter provides the mode and the selected
 * pitcher ids.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using static Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherMoundPositionFilter : DataFilterValueFacetGroup<MoundPosition>
{
    private readonly DataFilter _dataFilter;

    internal PitcherMoundPositionFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, MoundPosition>(IsFiltered));
        // The base version is called because this class's override is empty; passing no events
        // leaves BuildDistinctValues to supply every position.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        Selected.Changed.Subscribe(_ => { this.RaisePropertyChanged(nameof(ShortSummary)); });
    }

    public override string Summary =>
        $"\n{PitcherMoundPosition}: " +
        $"{string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary =>
        $"{string.Join(", ", Selected.Select(s => EnumToString(s)))}";

    public IEnumerable<EntityId> SelectedPitcherIds => _dataFilter.SelectedPitcherIds;

    private string EnumToString(MoundPosition value, bool isShort = true) => value switch
    {
        MoundPosition.CenterOfRubber => CenterOfRubber,
        MoundPosition.FirstBaseSide => FirstBaseSide,
        MoundPosition.ThirdBaseSide => ThirdBaseSide,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Does nothing, so the facets and selection stay as built in the constructor whatever events
    /// arrive.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
        bool preserveSelection = false)
    {
    }

    protected override IEnumerable<MoundPosition>
        BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
        EnumHelper.GetValues<MoundPosition>().Except([MoundPosition.Unknown]);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));

        SelectFrom(source.State.PitcherMoundPositions);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));

        selectionState.PitcherMoundPositions = Selected.ToArray();
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, MoundPosition value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // Assessment mode bypasses the predicate, so no event is excluded for any value.
        if (_dataFilter.Mode == DataFilterMode.Assessment) return false;

        // When pitchers are selected, an event pitched by someone outside them is excluded for
        // every value. With none selected, a FirstBaseSide event is kept only for the
        // FirstBaseSide value.
        return SelectedPitcherIds.IsEmpty()
            ? atBatEvent.PitcherInfo.MoundPosition != value
            : !SelectedPitcherIds.Any(sp => sp.Id == atBatEvent.PitcherShift.Player.Id.Id) ||
            atBatEvent.PitcherInfo.MoundPosition != value;
    }
}
