/*
 * Gives a DataGrid a view over shot filter facets, presented as LineupFilterFacet items.
 */
using TelvaRia.Model.DataFilters.Lineup;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Converters.CollectionView;

public class LineupCollectionViewConverter
    : DataGridCollectionViewConverterBase<LineupFilterFacet, IFilterFacet<HeatMapShot>> {
}
