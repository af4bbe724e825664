/*
 * Converts a selection to another element type by keeping only the clips of that type; all other
 * fields pass through unchanged.
 */
using System.Linq;

namespace Pelberia.Editor.Model.Events;

public static class ClipsSelectionDataExtensions
{
    public static ClipsSelectionData<TDestination> Convert<TSource, TDestination>(this ClipsSelectionData<TSource> data)
    {
        var clips = data.Clips.OfType<TDestination>().ToArray();
        // A null ClipsPerTag stays null through the ?. operator. Every tag key is kept, even when
        // its filtered array ends up empty.
        var clipsPerTag = data.ClipsPerTag?.ToDictionary(
            kv => kv.Key,
            kv => kv.Value.OfType<TDestination>().ToArray());

        return new ClipsSelectionData<TDestination>(clips, data.SourcePanel, data.IsRow, clipsPerTag, data.Rows, data.DefaultTitle);
    }
}
