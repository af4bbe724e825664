/*
 * A heat map shot filter that holds several play-type filters, one of them selected, and reports
 * the selected play types.
 */
namespace TelvaRia.Model.DataFilters.PlayTypes;

using System.Collections.Generic;
using TelvaRia.Model.Utilities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

public interface IPlayTypeGroupFilter: IDataFilter, IEditableFilterFacetGroup<HeatMapShot>
{
    IReadOnlyCollection<IPlayTypeFilter> Filters { get; }
    IPlayTypeFilter SelectedFilter { get; set; }
    bool IsOverallSelected { get; set; }

    /// <summary>
    /// Unlike IPlayTypeFilter.PopulateFilter, this takes only the overall play type and no
    /// play-type groups.
    /// </summary>
    void PopulateFilter(FiltrationPlayType overallPlayType);

    IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes();

    void SetFilters(IReadOnlyCollection<IPlayTypeFilter> playTypeFilters);
}
