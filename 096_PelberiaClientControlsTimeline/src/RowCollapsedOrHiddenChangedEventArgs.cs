/*
 * Event data for a row whose collapsed or hidden state changed, giving the row, its index and its
 * level. Both flags are nullable.
 */
namespace Pelberia.Client.Controls.Timeline;
public class RowCollapsedOrHiddenChangedEventArgs(RowViewModel row, uint rowIndex, ushort rowLevel, bool? isCollapsed, bool? isHidden) : EventArgs
{
    public uint RowIndex { get; } = rowIndex;
    public ushort RowLevel { get; } = rowLevel;
    public bool? IsCollapsed { get; } = isCollapsed;
    public bool? IsHidden { get; } = isHidden;
    public RowViewModel Row { get; } = row;
}
