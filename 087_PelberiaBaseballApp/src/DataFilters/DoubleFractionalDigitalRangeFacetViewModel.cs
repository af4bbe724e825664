using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// One range of the pitch-measure filters (break, spin axis, extension, release height, approach
/// angles) as the user edits it: unlike the velocity facet, whose bounds show as whole numbers in
/// the current unit, these bounds show as stored, with their fractional digits.
/// </summary>
public sealed class DoubleFractionalDigitalRangeFacetViewModel : DoubleRangeFacetViewModel
{
    public DoubleFractionalDigitalRangeFacetViewModel(RangeFilterFacet<double> model)
        : base(model)
    {
    }
}
