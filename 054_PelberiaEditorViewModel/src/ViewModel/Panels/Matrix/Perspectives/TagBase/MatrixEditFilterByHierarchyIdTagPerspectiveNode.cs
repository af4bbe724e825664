/*
 * Matrix node that accepts a tag purely by its hierarchy id, ignoring the tag's text and node id;
 * headers and ordering come from the ordered base node.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByHierarchyIdTagPerspectiveNode(
    string header, 
    string hierarchyId, 
    string textIndex,
    bool isHierarchyEditable) : MatrixEditTagOrderedPerspectiveNode(header, textIndex, isHierarchyEditable, null)
{
    private readonly string _hierarchyNodeId = hierarchyId;

    public override bool IsTagIncludedInThisNode(EventTag tag)
    {
        // The comparison is an exact string match against the single id given at construction.
        return tag.TagHierarchyId == _hierarchyNodeId;
    }
}
