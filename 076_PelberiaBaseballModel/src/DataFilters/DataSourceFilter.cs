using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The source the games are loaded from (the user's team, the customers, ...). It holds no facets:
/// the choice is the parent filter's <see cref="DataFilter.DataSourceType"/>, which decides where
/// the data is asked for.
/// </summary>
public sealed class DataSourceFilter : EditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
{
    private readonly DataFilter _dataFilter;

    internal DataSourceFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;
        _dataFilter.WhenAnyValue(f => f.DataSourceType).Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(DataSourceType));
            this.RaisePropertyChanged(nameof(IsEmpty));
        });
    }

    public DataSourceType DataSourceType
    {
        get => _dataFilter.DataSourceType;
        set => _dataFilter.DataSourceType = value;
    }

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    /// <summary>Another source means other games: the server loads them.</summary>
    public bool IsServerFilter => true;

    public bool IsValid => true;

    public override bool IsEmpty => DataSourceType == DataSourceType.Unknown;

    public override string Summary => IsEmpty ? string.Empty : DataSourceType.ToString();

    public override string ShortSummary => Summary;

    public override IReadOnlyReactiveList<IFilterFacet<IMultiGameAtBatEvent>> VisibleFacets => _allFacets;

    /// <summary>Events are not narrowed here; the source chose them.</summary>
    public override bool IsFiltered(IMultiGameAtBatEvent item) => false;

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection)
    {
    }

    public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState() => new DataSourceFilterState(DataSourceType);

    /// <summary>The source is the screen's own (nothing offers another there): a reset of all filters keeps it.</summary>
    public void Reset() { }

    public void SaveSelectionState(DataFilterSelectionState selectionState) => selectionState.DataSourceType = DataSourceType;

    public void LoadFrom(IDataFilterSelectionSource source) => DataSourceType = source.State.DataSourceType;

    private sealed class DataSourceFilterState(DataSourceType dataSourceType) : IFilterFacetGroupState<IMultiGameAtBatEvent>
    {
        public bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group) => ((DataSourceFilter)group).DataSourceType != dataSourceType;

        public void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group) => ((DataSourceFilter)group).DataSourceType = dataSourceType;
    }
}

/// <summary>
/// The source is not a term of the query: it chooses where the query is sent, so the expression is
/// empty.
/// </summary>
internal sealed class DataSourceFilterExpressionConverter : IDataFilterExpressionConverter<DataSourceFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(DataSourceFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        => DataFilterStringExpression.Empty;
}
