/*
 * A list of cell-metadata rules; its attach and detach hooks run when it is set as an object's
 * attached CellsMetadata value.
 */
using Avalonia.Collections;
using Avalonia.Controls;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsMetadataCollection : AvaloniaList<CellsMetadataBase>
    {
        internal void OnAttached(Control shape)
        {
        }

        internal void OnDetached(Control shape)
        {
        }
    }
}
