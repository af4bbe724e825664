/*
 * A heat map shot filter whose selection is read back as integers that are both selected and
 * visible.
 */
namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

using System.Collections.Generic;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

public interface IPlaysAndRootsFilter: IDataFilter, IEditableFilterFacetGroup<HeatMapShot>
{
    IReadOnlyCollection<int> GetSelectedAndVisibleValues();
}
