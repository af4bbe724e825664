/*
 * Matrix node that accepts a tag only when both its node id and its text match. The id and text
 * are exposed, so subclasses and callers can read them.
 */
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditFilterByNodeIdAndTextTagPerspectiveNode :  MatrixEditTagOrderedPerspectiveNode
{
    public string TagNodeId { get; }
    public string TagText { get; }

    public MatrixEditFilterByNodeIdAndTextTagPerspectiveNode(
        string header, 
        string tagNodeId, 
        string index, 
        string tagText, 
        bool isEditableHierarchy, 
        string columnTooltip) : base(header, index, isEditableHierarchy, columnTooltip) 
    {
        TagNodeId = tagNodeId;
        TagText = tagText;
    }
    
    public override bool IsTagIncludedInThisNode(EventTag tag) =>
        tag.NodeId == TagNodeId && TagText == tag.Text;
}
