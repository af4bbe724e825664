/*
 * Carries a selection of clips taken from one panel, along with a row flag, an optional grouping
 * of clips by event tag, the tag rows and a display title. Clips exposes the same array that was
 * passed to the base class as its items.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events;

public class ClipsSelectionData<TData> : ItemsSelectionData<TData>
{
    public ClipsSelectionData(
        TData[] clips,
        PanelDescriptor sourcePanel,
        bool isRow,
        IDictionary<LanvaLix.Tagging.EventTag, TData[]> clipsPerTag = null,
        IEnumerable<LanvaLix.Tagging.EventTag> tags = null,
        string groupTitle = null
    ) : base(clips, sourcePanel)
    {
        IsRow = isRow;
        ClipsPerTag = clipsPerTag;
        // Rows is never null, because a missing tags argument becomes an empty collection.
        // ClipsPerTag, by contrast, stays null when it is not supplied.
        Rows = tags ?? [];
        // When no group title is given, the title falls back to "Group".
        DefaultTitle = groupTitle ?? "Group";
    }

    public TData[] Clips => Items;
    public IDictionary<LanvaLix.Tagging.EventTag, TData[]> ClipsPerTag { get; }
    public bool IsRow { get; }
    public IEnumerable<LanvaLix.Tagging.EventTag> Rows { get; }
    public string DefaultTitle { get; }
}
