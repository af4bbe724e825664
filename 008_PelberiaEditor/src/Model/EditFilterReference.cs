/*
 * Identifies an edit and a clip to filter by. The protected constructor lets subclasses leave both
 * ids null.
 */
namespace Pelberia.Editor.Model;

public class EditFilterReference
{
    public string? ClipId { get; private set; }
    public string? EditId { get; private set; }

    protected EditFilterReference()
    { }

    public EditFilterReference(string editId, string clipId)
    {
        EditId = editId;
        ClipId = clipId;
    }
}
