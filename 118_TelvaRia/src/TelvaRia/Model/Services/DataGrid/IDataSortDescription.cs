/*
 * One sort key: a property path and whether it sorts descending.
 */
namespace TelvaRia.Model.Services.DataGrid;

public interface IDataSortDescription
{
    string PropertyPath { get; }

    bool Descending { get; }
}
