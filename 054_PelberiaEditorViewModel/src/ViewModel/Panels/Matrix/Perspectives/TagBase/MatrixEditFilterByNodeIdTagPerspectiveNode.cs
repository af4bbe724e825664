/*
 * Matrix node that accepts any tag with a given node id. Unlike the non-sub-tags variant, it takes
 * user tags too, and editability is left to the caller.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByNodeIdTagPerspectiveNode(
    string header, 
    string tagNodeId,
    string index,
    bool isEditableHierarchy
) : MatrixEditTagOrderedPerspectiveNode(header, index, isEditableHierarchy, null)
{
    protected readonly string _tagNodeId = tagNodeId;

    public override bool IsTagIncludedInThisNode(EventTag tag) =>
        tag.NodeId == _tagNodeId;
}
