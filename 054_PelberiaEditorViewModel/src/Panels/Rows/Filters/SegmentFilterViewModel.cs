using System.Collections;
using System.Linq;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

/// <summary>
/// Filters clip rows by the name of the edit segment they fall in. The edit it works on is set by
/// the panel whenever its edit changes, so the values offer every segment of the edit, also those
/// no clip is in yet, beside the names the rows show.
/// </summary>
public class SegmentFilterViewModel : SimplePropertyFilterViewModel
{
    public SegmentFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider)
        : base(source, propertyName, filterOptionsProvider)
    {
    }

    public CustomerEditState? Edit { get; set; }

    protected override IEnumerable GetDistinctValuesInternal()
    {
        var rowValues = base.GetDistinctValuesInternal().Cast<object?>();
        var segmentNames = Edit?.Data?.Segments?.Select(x => (object?)x.Name).Where(x => x is not null)
                           ?? Enumerable.Empty<object?>();
        return segmentNames.Concat(rowValues).Distinct().ToList();
    }
}
