/*
 * Matrix node that accepts a tag when its node id equals any entry in a fixed list, regardless of
 * text or hierarchy.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByMultipleNodeIdsTagPerspectiveNode(
    string header, string[] tagNodeIds, string index, bool isEditableHierarchy) : MatrixEditTagOrderedPerspectiveNode(header, index, isEditableHierarchy, null)
{
    private readonly string[] _tagNodeIds = tagNodeIds;

    public override bool IsTagIncludedInThisNode(EventTag tag)
    {
        // Matching is exact and case-sensitive; an empty list makes the node accept nothing.
        return _tagNodeIds.Any(k => k == tag.NodeId);
    }
}
