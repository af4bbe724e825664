/*
 * Reference that names an edit, a title and an asset to append to it.
 */
namespace Pelberia.Editor.Model;

public class EditAppendAssetReference : EditReferenceBase
{
    public string EditId { get; set; } = null!;
    public override string Title { get; set; } = null!;
    public string AssetId { get; set; } = null!;
}
