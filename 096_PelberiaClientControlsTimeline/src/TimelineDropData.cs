/*
 * Drop data that also records whether the drop landed in the groups area.
 */
using Pelberia.Client.Skia.Interfaces;
namespace Pelberia.Client.Controls.Timeline;
public class TimelineDropData(DropPosition position, bool dropInGroupsArea, object? draggedOverItem = null) : DropData(position, draggedOverItem)
{
    public bool DropInGroupsArea { get; } = dropInGroupsArea;
}
