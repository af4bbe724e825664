/*
 * Subclasses the Avalonia Grid without adding state or behavior, so its layout is inherited
 * unchanged.
 */
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

public class SplitterGrid : Grid
{
    public SplitterGrid()
    {
        
    }
}
