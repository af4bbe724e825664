/*
 * Tags each cell that falls in the shape's region with CellTag, replacing any earlier tag. Because
 * CellTag is a styled property, styles or bindings can set it.
 */
using Avalonia;
using Pelberia.Controls.HeatMap.Contracts;
using Avalonia.Controls.Shapes;
using Avalonia.Controls;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsTagMetadata : CellsMetadataBase
    {
        public static readonly StyledProperty<object> CellTagProperty = AvaloniaProperty.Register<CellsTagMetadata, object>(nameof(CellTag));

        public object CellTag
        {
            get => GetValue(CellTagProperty);
            set => SetValue(CellTagProperty, value);
        }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            cell.Cell.Tag = CellTag;
        }

        public override void ProcessElement(IHeatMapLayer layer, RawBitmapData bm, Control fe)
        {
            // Keeps the base bitmap scan, so tagging follows the same Type and pixel-count rules
            // as the other metadata.
            base.ProcessElement(layer, bm, fe);
        }
    }
}
