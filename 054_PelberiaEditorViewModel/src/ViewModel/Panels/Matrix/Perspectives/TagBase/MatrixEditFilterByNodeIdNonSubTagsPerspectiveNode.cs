/*
 * Matrix node that accepts non-user tags with one node id. It always passes false as the
 * editable-hierarchy flag to the base.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByNodeIdNonSubTagsPerspectiveNode(
    string header, 
    string tagNodeId,
    string index,
    string tooltip
) : MatrixEditTagOrderedPerspectiveNode(header, index, false, tooltip)
{
    protected readonly string _tagNodeId = tagNodeId;

    public override bool IsTagIncludedInThisNode(EventTag tag) =>
        !tag.IsUserTag && tag.NodeId == _tagNodeId;
}
