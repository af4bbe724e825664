/*
 * Immutable record of one recently opened item: its name, id, kind, panel placement and optional
 * icon resource name.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model.Configuration;

public record RecentlyOpenItem(string Name, string Id, RecentlyOpenItemType ItemType, PanelPlacement Placement, string? IconResourceName);
