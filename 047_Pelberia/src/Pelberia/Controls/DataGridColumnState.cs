/*
 * Per-column layout bookkeeping: the resizing flag that OnWidthChanged reads, offsets, available
 * width and measure/arrange validity.
 */
namespace Pelberia.Controls
{
    internal class DataGridColumnState
    {
        public bool IsResizing { get; set; } = false;

        public double Offset { get; set; }

        public double PanelOffset { get; set; }

        public bool IsMeasureValid { get; set; } = false;

        public bool IsArrangeValid { get; set; } = false;

        public double AvailableWidth { get; set; }
    }
}
