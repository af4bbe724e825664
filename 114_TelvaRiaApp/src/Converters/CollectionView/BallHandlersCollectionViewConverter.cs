/*
 * Gives a DataGrid a view over shot filter facets, with each item presented as a
 * BallHandlerFilterFacet.
 */
using TelvaRia.Model.DataFilters.BallHandlers;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Converters.CollectionView {
    public class BallHandlersCollectionViewConverter : DataGridCollectionViewConverterBase<BallHandlerFilterFacet, IFilterFacet<HeatMapShot>> {
    }
}
