/*
 * Recycling container generator limited to DataGridRow containers; the constructor only forwards
 * the owner and content properties, so all caching and reuse comes from
 * RecyclingItemContainerGenerator.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.LogicalTree;
using Avalonia.Controls.Primitives;

namespace Pelberia.Controls.Generators
{
    public class DataGridItemContainerGenerator<T> : RecyclingItemContainerGenerator<T> where T : DataGridRow, new()
    {
        public DataGridItemContainerGenerator(
           IRecyclingItemsPresentersHost owner,
           AvaloniaProperty contentProperty,
           AvaloniaProperty contentTemplateProperty)
           : base(owner, contentProperty, contentTemplateProperty)
        {
        }
    }
}
