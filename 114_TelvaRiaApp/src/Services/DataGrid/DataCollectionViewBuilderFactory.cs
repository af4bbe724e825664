/*
 * Returns a new DataCollectionViewBuilder on each call, so callers never share sort or filter
 * settings.
 */
using TelvaRia.Model.Services.DataGrid;

namespace TelvaRia.App.Services.DataGrid
{
    public class DataCollectionViewBuilderFactory : IDataCollectionViewBuilderFactory
    {
        public IDataCollectionViewBuilder GetBuilder() => new DataCollectionViewBuilder();
    }
}
