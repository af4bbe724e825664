using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Narrows at-bat events by the direction the fielder moved to field the ball, optionally
/// restricted to the fielders chosen on the owning data filter. The fielding type filter's twin.
/// </summary>
public sealed class FielderFieldingDirectionFilter : DataFilterValueFacetGroup<FieldingDirections>
{
    private readonly DataFilter _dataFilter;

    internal FielderFieldingDirectionFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, FieldingDirections>(IsFiltered));
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary =>
        "\n" + DataFilterResources.FieldersFieldingDirection + ": " + ShortSummary;

    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    private static string EnumToString(FieldingDirections value) =>
        value switch
        {
            FieldingDirections.ComingIn => DataFilterResources.ComingIn,
            FieldingDirections.GoingBack => DataFilterResources.GoingBack,
            FieldingDirections.GoingLeft => DataFilterResources.GoingLeft,
            FieldingDirections.GoingRight => DataFilterResources.GoingRight,
            FieldingDirections.AtDefenderCombacker => DataFilterResources.AtDefenderComebacker,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>Every single direction, whatever the events.</summary>
    protected override IEnumerable<FieldingDirections> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => Enum.GetValues<FieldingDirections>().Where(d => d != FieldingDirections.Unknown);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.FielderFieldingDirections);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.FielderFieldingDirections = [.. Selected];
    }

    /// <summary>
    /// Kept when a fielder (one of the chosen ones, if any) moved in this direction; directions
    /// combine, so one touch can match several.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FieldingDirections value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        if (SelectedFielderIds.IsEmpty())
        {
            return !atBatEvent.Fielders.Any(f => f.FieldingDirections.HasFlag(value));
        }

        return !atBatEvent.Fielders.Any(f =>
            SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.FieldingDirections.HasFlag(value));
    }
}
