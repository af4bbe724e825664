/*
 * Edit reference that shows several customer edits together in the matrix. Only the matrix view is
 * offered, and the playlist type is read-only, transient, snapshot and composite. The title counts
 * the edits, so three edits that are not custom give "Matrix: 3 Timelines".
 */
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model;

public class CompositeMatrixEditReference : EditReferenceBase
{
    public override string Title { get; set; }
    public CustomerEditState[] Edits { get; }
    public EditType EditType { get; }

    public CompositeMatrixEditReference(CustomerEditState[] edits)
    {
        OverridenAvailableViews = new[]
        {
            PresentationViewType.Matrix
        };
        Edits = edits ?? throw new ArgumentNullException(nameof(edits));
        // The constructor throws when there are fewer than two edits or when the first edit has no
        // type.
        var editType = Edits.Length > 1 ? Edits.First().Data.EditType : null;
        if (!editType.HasValue)
            throw new ArgumentException(nameof(edits));
        PlaylistType = new PlaylistType(true, true, true)
        {
            IsComposite = true
        };
        editType = edits.First().Data.EditType;
        EditType = editType!.Value;
        Title = $"Matrix: {edits.Length} {(EditType == EditType.Custom ? "Custom Edits" : "Timelines")}";
    }
}
