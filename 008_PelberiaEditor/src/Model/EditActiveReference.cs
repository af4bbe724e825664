/*
 * Edit reference for an edit that is already loaded. Title reads the edit's data title, which is
 * null when no edit is set, and the setter discards any value.
 */
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model;

public class EditActiveReference : EditReferenceBase
{
    public CustomerEditState? Edit { get; set; }
    public bool ForceRefreshEdit { get; set; }
    public IEnumerable<CustomerClipState?>? Clips { get; set; }
    public PresentationViewType? DefaultView { get; set; }
    public override string Title
    {
        get => Edit?.Data.Title!;
        set { }
    }
}
