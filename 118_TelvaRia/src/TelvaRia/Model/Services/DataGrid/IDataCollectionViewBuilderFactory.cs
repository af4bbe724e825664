/*
 * Hands out IDataCollectionViewBuilder instances through GetBuilder.
 */
namespace TelvaRia.Model.Services.DataGrid;

public interface IDataCollectionViewBuilderFactory
{
    IDataCollectionViewBuilder GetBuilder();
}
