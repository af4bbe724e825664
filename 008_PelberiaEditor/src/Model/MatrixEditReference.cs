/*
 * Edit reference for clips picked in the matrix. A null title becomes "Untitled" and null clips
 * throw. The playlist type is transient, plays automatically, skips tag evaluation and is marked
 * as created from the matrix.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Model;

public class MatrixEditReference : EditReferenceBase
{
    public IList<CustomerClipState> Clips { get; }
    public override string Title { get; set; }

    public MatrixEditReference(string? title, IList<CustomerClipState> clips)
    {
        Title = title ?? "Untitled";
        Clips = clips ?? throw new ArgumentNullException(nameof(clips));
        PlaylistType = new PlaylistType(isTransient: true)
        {
            AutoPlay = true,
            SkipEvaluatingTags = true,
            IsCreatedFromMatrix = true
        };
    }
}
