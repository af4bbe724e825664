/*
 * Filters multi-game at-bat events by the pitcher's arm release angle, with one facet for each
 * angle except Unknown. The constructor registers IsFiltered as the per-value predicate and builds
 * the facets once. Selection changes refresh ShortSummary, and the selection is read from and
 * written to the saved DataFilterSelectionState. The parent DataFilter supplies the mode and the
 * selected pitcher ids, which limit matching to those pitchers' events.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using static Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherArmReleaseAngleFilter : DataFilterValueFacetGroup<ArmReleaseAngle>
{
    private readonly DataFilter _dataFilter;

    internal PitcherArmReleaseAngleFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        // The predicate is registered before the facets are built. The base CreateFacets is called
        // directly because this class's override does nothing, and with no items the facets come
        // from BuildDistinctValues alone.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, ArmReleaseAngle>(IsFiltered));
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        Selected.Changed.Subscribe(_ => { this.RaisePropertyChanged(nameof(ShortSummary)); });
    }

    public override string Summary =>
        $"\n{PitcherArmReleaseAngle}: " +
        $"{string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary =>
        $"{string.Join(", ", Selected.Select(s => EnumToString(s)))}";

    public IEnumerable<EntityId> SelectedPitcherIds => _dataFilter.SelectedPitcherIds;

    private string EnumToString(ArmReleaseAngle value, bool isShort = true) => value switch
    {
        ArmReleaseAngle.OverTheTop => OverTheTop,
        ArmReleaseAngle.ThreeQuarters => ThreeQuarters,
        ArmReleaseAngle.LowThreeQuarters => LowThreeQuarters,
        ArmReleaseAngle.SideArm => SideArm,
        ArmReleaseAngle.Submarine => Submarine,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Left empty so that later calls with real events keep the fixed facet set and the current
    /// selection.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
        bool preserveSelection = false)
    {
    }

    protected override IEnumerable<ArmReleaseAngle>
        BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
        EnumHelper.GetValues<ArmReleaseAngle>().Except([ArmReleaseAngle.Unknown]);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));

        SelectFrom(source.State.PitcherArmReleaseAngles);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));

        selectionState.PitcherArmReleaseAngles = Selected.ToArray();
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, ArmReleaseAngle value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // Assessment mode bypasses the predicate, so no event is excluded for any value.
        if (_dataFilter.Mode == DataFilterMode.Assessment) return false;

        // True means the event is excluded for this value. With no pitchers selected, only the
        // angle counts: for the value SideArm, a SideArm event is kept. With pitchers selected, an
        // event is also excluded when its pitcher's id matches none of them.
        return SelectedPitcherIds.IsEmpty()
            ? atBatEvent.PitcherInfo.ArmReleaseAngle != value
            : !SelectedPitcherIds.Any(sp => sp.Id == atBatEvent.PitcherShift.Player.Id.Id) ||
            atBatEvent.PitcherInfo.ArmReleaseAngle != value;
    }
}
