/*
 * Copies a data filter's name, emptiness and summary text at construction, for display in a
 * printed filter summary.
 */
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Printing.Multigame;

public class FilteringSummaryItemViewModel
{
    public FilteringSummaryItemViewModel(IDataFilter filter)
    {
        Name = filter.Name;
        IsEmpty = filter.IsEmpty;
        Summary = filter.Summary;
    }

    public string Name { get; }
    public bool IsEmpty { get; }
    public string Summary { get; }
}
