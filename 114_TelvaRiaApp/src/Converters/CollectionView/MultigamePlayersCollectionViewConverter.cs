/*
 * Gives a DataGrid a view over shot filter facets, with each item presented as a value facet keyed
 * by HeatMapShotPlayer.
 */
using TelvaRia.Model.DataFilters;
using Pelberia.Controls.HeatMap.Specialized.MultiGame;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Converters.CollectionView;

public class MultigamePlayersCollectionViewConverter : DataGridCollectionViewConverterBase<ValueFilterFacet<HeatMapShot, HeatMapShotPlayer>, IFilterFacet<HeatMapShot>> {
}
