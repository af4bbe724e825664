/*
 * Edit reference identified by an optional edit id, with a title.
 */
namespace Pelberia.Editor.Model;

public class EditNetworkReference : EditReferenceBase
{
    public string? EditId { get; set; }
    public override string Title { get; set; }
}
