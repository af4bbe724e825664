/*
 * Bundles the cell, its row and column, and the Avalonia pointer-release arguments that GridView
 * hands to CellPointerReleased subscribers; all four are set once in the constructor and are
 * read-only afterwards.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;

namespace Pelberia.Themes.Avalonia.Controls;

public class DataGridCellPointerReleasedEventArgs: EventArgs
{
    public DataGridCell Cell { get; }

    public DataGridRow Row { get; }

    public DataGridColumn Column { get; }

    public PointerReleasedEventArgs PointerReleasedEventArgs { get; }

    public DataGridCellPointerReleasedEventArgs(DataGridCell cell, DataGridRow row, DataGridColumn column, PointerReleasedEventArgs e)
    {
        Cell = cell;
        Row = row;
        Column = column;
        PointerReleasedEventArgs = e;
    }
}
