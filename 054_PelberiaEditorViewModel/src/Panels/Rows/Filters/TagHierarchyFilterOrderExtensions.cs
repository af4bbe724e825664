using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

internal static class TagHierarchyFilterOrderExtensions
{
    /// <summary>
    /// Where a tag stands in the filter lists: by the filter index of its hierarchy, then by the
    /// filter index of its definition. The steps leave room for the relative team order (0 to 2)
    /// that team tags add; a tag outside every hierarchy comes last.
    /// </summary>
    public static int GetFilterTagOrder(this IEnumerable<TagHierarchy> hierarchies, EventTag tag)
    {
        var hierarchy = hierarchies.FirstOrDefault(h => h.Id == tag.TagHierarchyId);
        if (hierarchy == null)
        {
            return int.MaxValue / 2;
        }

        var definition = hierarchy.Tags.Flatten().FirstOrDefault(td => td.Id == tag.NodeId);
        return (hierarchy.FilterIndex * 1000 + (definition?.FilterIndex ?? 999)) * 3;
    }
}
