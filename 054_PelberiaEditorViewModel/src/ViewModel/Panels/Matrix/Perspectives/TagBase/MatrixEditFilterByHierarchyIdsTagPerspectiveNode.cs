/*
 * Matrix node that accepts any tag whose hierarchy id is in a fixed list. It derives from the
 * plain node base, so it carries no text index or editability flag.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByHierarchyIdsTagPerspectiveNode(string header, string[] hierarchyIds)
    : MatrixEditTagPerspectiveNode(header)
{
    private readonly string[] _hierarchyNodeIds = hierarchyIds;

    public override bool IsTagIncludedInThisNode(EventTag tag) =>
        _hierarchyNodeIds.Contains(tag.TagHierarchyId);
}
