/*
 * Copies a grid sort description's property path and direction into an immutable value, with the
 * direction turned into a Descending flag.
 */
using Avalonia.Collections;
using TelvaRia.Model.Services.DataGrid;

namespace TelvaRia.App.Services.DataGrid
{
    public class DataSortDescription : IDataSortDescription
    {
        public DataSortDescription(DataGridSortDescription description)
        {
            PropertyPath = description.PropertyPath;
            Descending = description.Direction == System.ComponentModel.ListSortDirection.Descending;
        }

        public string PropertyPath { get; }

        public bool Descending { get; }
    }
}
