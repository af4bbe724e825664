using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

/// <summary>
/// Matrix node that accepts tags by text and hierarchy id. Sport tags are compared
/// case-insensitively against Header and may also match through their player text.
/// </summary>
public class MatrixEditFilterByNodeTextAndHierarchyIdTagPerspectiveNode(
    string header, 
    string nodeText,
    string hierarchyId, 
    string textIndex, 
    bool isEditableHierarchy) : MatrixEditTagOrderedPerspectiveNode(header, textIndex, isEditableHierarchy, null)
{
    public string NodeText { get; } = nodeText;
    public string HierarchyId { get; } = hierarchyId;

    public override bool IsTagIncludedInThisNode(EventTag tag)
    {
        if (tag is SportEventTag sportEventTag)
        {
            // Because && binds tighter than ||, a sport tag whose PlayerTagText equals Header
            // matches on its own, whatever its hierarchy id or text.
            return 
                HierarchyId == sportEventTag.TagHierarchyId 
                && string.Compare(sportEventTag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0
                || 
                    string.Compare(sportEventTag.PlayerTagText, Header, StringComparison.OrdinalIgnoreCase) == 0;
        }
        // Non-sport tags are compared with NodeText, not Header, and case-sensitively, so the two
        // paths can disagree when NodeText and Header differ.
        return tag.Text == NodeText && tag.TagHierarchyId == HierarchyId;
    }
}
