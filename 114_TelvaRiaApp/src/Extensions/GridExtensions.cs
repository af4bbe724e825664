/*
 * Adds controls to an empty Grid and gives each one a row or column index equal to its position in
 * the argument list, starting at 0.
 */
using Avalonia.Controls;

namespace TelvaRia.App.Extensions;

public static class GridExtensions
{
    public static void AddRowChildren(this Grid grid, params Control[] controls)
    {
        grid.AddChildren(Grid.SetRow, controls);
    }

    public static void AddColumnChildren(this Grid grid, params Control[] controls)
    {
        grid.AddChildren(Grid.SetColumn, controls);
    }

    private static void AddChildren(this Grid grid, Action<Control, int> gridPositionSetter, params Control[] controls)
    {
        // A grid that already has children throws InvalidOperationException before anything is
        // added.
        if (grid.Children.Any())
        {
            throw new InvalidOperationException("Only empty grid can have indexed children added.");
        }

        grid.Children.AddRange(controls);

        int i = 0;
        foreach (Control control in controls)
        {
            gridPositionSetter(control, i++);
        }
    }
}
