using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Narrows at-bat events by the extra effort the fielder made to field the ball (diving, sliding, ...), optionally
/// restricted to the fielders chosen on the owning data filter. The fielding type filter's twin.
/// </summary>
public sealed class FielderFieldingExtraEffortFilter : DataFilterValueFacetGroup<FieldingExtraEfforts>
{
    private readonly DataFilter _dataFilter;

    internal FielderFieldingExtraEffortFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, FieldingExtraEfforts>(IsFiltered));
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary =>
        "\n" + DataFilterResources.FieldersFieldingExtraEffort + ": " + ShortSummary;

    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    private static string EnumToString(FieldingExtraEfforts value) =>
        value switch
        {
            FieldingExtraEfforts.Diving => DataFilterResources.Diving,
            FieldingExtraEfforts.Sliding => DataFilterResources.Sliding,
            FieldingExtraEfforts.Jumping => DataFilterResources.Jumping,
            FieldingExtraEfforts.Barehanded => DataFilterResources.Barehanded,
            FieldingExtraEfforts.Lunging => DataFilterResources.Lunging,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>Every single extra effort, whatever the events.</summary>
    protected override IEnumerable<FieldingExtraEfforts> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => Enum.GetValues<FieldingExtraEfforts>().Where(d => d != FieldingExtraEfforts.None);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.FielderFieldingExtraEfforts);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.FielderFieldingExtraEfforts = [.. Selected];
    }

    /// <summary>
    /// Kept when a fielder (one of the chosen ones, if any) made this effort; efforts
    /// combine, so one touch can match several.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FieldingExtraEfforts value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        if (SelectedFielderIds.IsEmpty())
        {
            return !atBatEvent.Fielders.Any(f => f.FieldingExtraEfforts.HasFlag(value));
        }

        return !atBatEvent.Fielders.Any(f =>
            SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.FieldingExtraEfforts.HasFlag(value));
    }
}
