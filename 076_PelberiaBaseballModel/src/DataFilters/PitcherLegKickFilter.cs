/*
 * Filters at-bat events by the pitcher's leg kick, with one facet for each leg-kick value except
 * Unknown. IsFiltered is registered as the predicate and the facets are built once in the
 * constructor. ShortSummary is refreshed on selection changes, and the selection is kept in
 * PitcherLegKicks of the saved state. Pitchers selected in the parent DataFilter narrow matching
 * to their events.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using static Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherLegKickFilter : DataFilterValueFacetGroup<PitcherLegKick>
{
    private readonly DataFilter _dataFilter;

    internal PitcherLegKickFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, PitcherLegKick>(IsFiltered));
        // The base version runs here because the override below is empty, and the facets come only
        // from BuildDistinctValues.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        Selected.Changed.Subscribe(_ => { this.RaisePropertyChanged(nameof(ShortSummary)); });
    }

    public override string Summary =>
        $"\n{DataFilterResources.PitcherLegKick}: " +
        $"{string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary =>
        $"{string.Join(", ", Selected.Select(s => EnumToString(s)))}";

    public IEnumerable<EntityId> SelectedPitcherIds => _dataFilter.SelectedPitcherIds;

    /// <summary>
    /// Unknown has no case and throws, but it is never a facet because BuildDistinctValues leaves
    /// it out.
    /// </summary>
    private string EnumToString(PitcherLegKick value, bool isShort = true) => value switch
    {
        Games.PitcherLegKick.LegKick => LegKick,
        Games.PitcherLegKick.SideStep => SlideStep,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
        bool preserveSelection = false)
    {
    }

    protected override IEnumerable<PitcherLegKick>
        BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
        EnumHelper.GetValues<PitcherLegKick>().Except([Games.PitcherLegKick.Unknown]);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));

        SelectFrom(source.State.PitcherLegKicks);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));

        // ToArray stores a snapshot, so later selection changes do not alter the saved state.
        selectionState.PitcherLegKicks = Selected.ToArray();
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent,
        PitcherLegKick value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // No check of DataFilter.Mode is made here, so the predicate applies in every mode. True
        // excludes the event: it is true when the event's leg kick differs from the value, or when
        // pitchers are selected and none matches the event's pitcher.
        return SelectedPitcherIds.IsEmpty()
            ? atBatEvent.PitcherInfo.PitcherLegKick != value
            : !SelectedPitcherIds.Any(sp => sp.Id == atBatEvent.PitcherShift.Player.Id.Id) ||
            atBatEvent.PitcherInfo.PitcherLegKick != value;
    }
}
