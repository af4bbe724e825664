/*
 * Edit reference to a live game by an optional id, with a title and the IsFakeP1Game flag.
 */
namespace Pelberia.Editor.Model;

public class EditOpenLiveGameReference : EditReferenceBase
{
    public string? GameId { get; set; }

    public override string Title { get; set; }
    public bool IsFakeP1Game { get; set; }
}
