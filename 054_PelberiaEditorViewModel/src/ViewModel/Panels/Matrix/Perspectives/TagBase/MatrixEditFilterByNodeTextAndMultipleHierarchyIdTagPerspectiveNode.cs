using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

/// <summary>
/// Matrix node that accepts tags by text across several hierarchy ids. The "All" perspective builds
/// it for hierarchies outside the Players branch, using the tag text as header, node text and
/// index.
/// </summary>
public class MatrixEditFilterByNodeTextAndMultipleHierarchyIdTagPerspectiveNode : MatrixEditTagOrderedPerspectiveNode
{
    private readonly string _nodeText;
    private readonly string[] _hierarchyIds;
    public string[] HierarchyIds => _hierarchyIds;

    public MatrixEditFilterByNodeTextAndMultipleHierarchyIdTagPerspectiveNode(
        string header, 
        string nodeText,
        string[] hierarchyIds, 
        string textIndex, 
        bool isEditableHierarchy) : base(header, textIndex, isEditableHierarchy, null)
    {
        _nodeText = nodeText;
        _hierarchyIds = hierarchyIds;
    }

    public override bool IsTagIncludedInThisNode(EventTag tag)
    {
        var sportEventTag = tag as SportEventTag;
        if (sportEventTag != null)
        {
            // With && above ||, a sport tag matches either when it is in one of the ids and its
            // text equals Header ignoring case, or when its PlayerTagText equals Header by itself.
            // For example, with Header "Smith", a sport tag with player text "SMITH" matches from
            // any hierarchy.
            return
                _hierarchyIds.Contains(sportEventTag.TagHierarchyId) && string.Compare(sportEventTag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0
                ||
                string.Compare(sportEventTag.PlayerTagText, Header, StringComparison.OrdinalIgnoreCase) == 0;
        }

        // The non-sport path uses the stored node text with exact, case-sensitive comparison, not
        // Header.
        return tag.Text == _nodeText &&
               _hierarchyIds.Contains(tag.TagHierarchyId);
    }
}
