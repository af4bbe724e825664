/*
 * Gives a DataGrid a view over shot filter facets, presented as value facets keyed by Player.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Converters.CollectionView {
    public class PlayersCollectionViewConverter : DataGridCollectionViewConverterBase<ValueFilterFacet<HeatMapShot, Player>, IFilterFacet<HeatMapShot>> {
    }
}
