/*
 * Edit reference identified by an invite id, with a settable title.
 */
namespace Pelberia.Editor.Model;

public class EditInviteReference : EditReferenceBase
{
    public string InviteId { get; set; }
    public override string Title { get; set; }
}
