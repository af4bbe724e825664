/*
 * Edit reference that carries asset ids, a recording source, an optional sport id and a settable
 * title.
 */
using LanvaLix.Assets;

namespace Pelberia.Editor.Model;

public abstract class AssetEditReferenceBase : EditReferenceBase
{
    public string[]? AssetIds { get; set; }
    public RecordingSource RecordingSource { get; set; }
    public string? SportId { get; set; }
    public override string Title { get; set; }
}
