namespace Pelberia.Controls
{
    /// <summary>
    /// A part of a DataGrid (cell, column splitter) that belongs to one column.
    /// </summary>
    public interface IControlWithDataGridColumn
    {
        DataGridColumn Column { get; }
    }
}
