/*
 * Value facet over HeatMapShot items, adding a Number property that raises change notifications
 * only when the value differs; false goes to the base constructor's fourth parameter.
 */
using ReactiveUI;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters;

public class NumberedFilterFacet<TValue>(
    IDataFilter parent,
    TValue model,
    IValueFilterPredicate<HeatMapShot, TValue> predicate)
    : ValueFilterFacet<HeatMapShot, TValue>(parent, model, predicate, false)
{
    private int _number;

    public int Number
    {
        get => _number;
        set => this.RaiseAndSetIfChanged(ref _number, value);
    }
}
