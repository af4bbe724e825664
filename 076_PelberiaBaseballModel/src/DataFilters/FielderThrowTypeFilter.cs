/*
 * Filters multi-game at-bat events by the kind of throw a fielder made, using six ranked
 * throw-type facets that are built once in the constructor. The predicate passed to Init decides,
 * for each event and selected value, whether the event is excluded, and can narrow the check to
 * the fielders chosen on the owning DataFilter. Selections round-trip through
 * DataFilterSelectionState.FielderThrowTypes, and every selection change re-raises ShortSummary.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Reactive.Linq;
using ModelContract = System.ModelContract;
using ReactiveUI;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderThrowTypeFilter : DataFilterValueFacetGroup<ThrowType>
{
    private readonly DataFilter _dataFilter;

    internal FielderThrowTypeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, ThrowType>(IsFiltered));
        // The base method is called directly because the override below is empty.
        // BuildDistinctValues ignores its items, so an empty sequence is enough to build every
        // facet.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary =>
        $"\n{DataFilterResources.FieldersThrowType}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s, true)));

    /// <summary>
    /// Display rank of each facet, with Set first (1) and JumpOrOffBalance last (6). Unknown and
    /// any other value get int.MaxValue, which BuildDistinctValues uses to leave them out.
    /// </summary>
    private static int GetOrder(ThrowType value) =>
        value switch
        {
            ThrowType.Set => 1,
            ThrowType.DpPivot => 2,
            ThrowType.OnTheRun => 3,
            ThrowType.FromTheGround => 4,
            ThrowType.UnderhandToss => 5,
            ThrowType.JumpOrOffBalance => 6,
            _ => int.MaxValue,
        };

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    /// <summary>
    /// Set is shown with the Standard label. Unknown has a label even though it is never a facet,
    /// and any other value throws.
    /// </summary>
    private string EnumToString(ThrowType value, bool isShort = true) =>
        value switch
        {
            ThrowType.Set => DataFilterResources.Standard,
            ThrowType.DpPivot => DataFilterResources.DpPivot,
            ThrowType.OnTheRun => DataFilterResources.OnTheRun,
            ThrowType.FromTheGround => DataFilterResources.FromTheGround,
            ThrowType.UnderhandToss => DataFilterResources.UnderhandToss,
            ThrowType.JumpOrOffBalance => DataFilterResources.JumpOrOffBalance,
            ThrowType.Unknown => DataFilterResources.Unknown,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
        };

    /// <summary>The facets are the throw types ranked above, built once; reloads keep them.</summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    protected override IEnumerable<ThrowType> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => Enum.GetValues<ThrowType>().Where(v => GetOrder(v) != int.MaxValue).OrderBy(GetOrder);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);
        SelectFrom(source!.State.FielderThrowTypes);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);
        selectionState!.FielderThrowTypes = [.. Selected];
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, ThrowType value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // In MultiPractice mode every event is reported as filtered, whatever throw type is
        // selected.
        if (_dataFilter.Mode == DataFilterMode.MultiPractice) return true;

        if (SelectedFielderIds.IsEmpty())
        {
            // HasFlag matches when all of value's bits are set in a fielder's ThrowTypes. The
            // event is kept only if at least one fielder matches.
            return !atBatEvent.Fielders.Any(f => f.ThrowTypes.HasFlag(value));
        }

        // With fielders chosen, only their entries count: the event is kept when a fielder whose
        // player id matches a selected id made this throw type.
        return !atBatEvent.Fielders.Any(f => SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.ThrowTypes.HasFlag(value));
    }
}
