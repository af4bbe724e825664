/*
 * Lists what an editor folder can hold; values are implicit, starting from 0.
 */
namespace LanvaLix.Editor;

public enum EditorFolderContentType
{
    TaggingTemplate,
    Asset,
    CustomEdit,
    SourceEdit,
    User,
    EditorFolderDocXmlEdits,
    TeamChooserLabels
}
