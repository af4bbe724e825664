/*
 * Wraps a pitch zone number as a selectable item, initially unselected.
 */
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public sealed class SelectablePitchZone(int zoneNumber)
    : SelectableModel(false)
{
    public int ZoneNumber { get; } = zoneNumber;
}
