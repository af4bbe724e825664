using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry whose view lays the filter's facets out in columns: FirstPart, SecondPart and ThirdPart
/// hold the facets in the filter's order, each column as many as its size (int.MaxValue: the rest).
/// </summary>
public abstract class ColumnsDataFilterViewModelBase : DataFilterViewModelBase
{
    private readonly int[] _columnSizes;

    protected ColumnsDataFilterViewModelBase(IDataFilterStateProvider stateProvider, params int[] columnSizes) : base(stateProvider)
    {
        _columnSizes = columnSizes;
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // The columns are read from Filter on each access, so bindings re-read them when the model is replaced.
        this.RaisePropertyChanged(nameof(FirstPart));
        this.RaisePropertyChanged(nameof(SecondPart));
        this.RaisePropertyChanged(nameof(ThirdPart));
    }

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> FirstPart => Column(0);

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> SecondPart => Column(1);

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> ThirdPart => Column(2);

    private IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> Column(int index) =>
        Filter == null || index >= _columnSizes.Length
            ? Enumerable.Empty<IFilterFacet<IMultiGameAtBatEvent>>()
            : Filter.AllFacets.Skip(_columnSizes.Take(index).Sum()).Take(_columnSizes[index]);
}
