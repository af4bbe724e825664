/*
 * Adds a default sort direction and whether the view is sorted by an inversed column.
 */
namespace TelvaRia.Model.Services.DataGrid
{
    public interface IDataCollectionViewWrapperCustomSorting : IDataCollectionViewWrapper
    {
        bool IsAscendingDefault { get; set; }

        bool IsSortedByInversedColumn { get; }
    }
}
