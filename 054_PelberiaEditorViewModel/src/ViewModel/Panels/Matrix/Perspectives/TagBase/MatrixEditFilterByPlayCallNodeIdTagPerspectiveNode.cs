using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

/// <summary>
/// Node-id-and-text node that records whether it stands for a user tag; user tags get headers built
/// from the tag text instead of the base ones.
/// </summary>
public class MatrixEditFilterByPlayCallNodeIdTagPerspectiveNode : MatrixEditFilterByNodeIdAndTextTagPerspectiveNode
{
    public bool IsUserTag { get; }

    public MatrixEditFilterByPlayCallNodeIdTagPerspectiveNode(
        string header, 
        string tagNodeId,
        string index,
        string tagText, 
        bool isEditableHierarchy, 
        string columnTooltip,
        bool isUserTag) : base(header, tagNodeId, index, tagText, isEditableHierarchy, columnTooltip)
    {
        IsUserTag = isUserTag;
        // For user tags, a tagText of "Blitz" gives row header "Blitz" and column header "-
        // Blitz". Non-user tags keep whatever headers the base set.
        if (isUserTag)
        {
            RowHeader = tagText;
            ColumnHeader = "- " + tagText;
        }
    }
}
