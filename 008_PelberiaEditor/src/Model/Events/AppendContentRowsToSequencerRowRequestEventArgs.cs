/*
 * Request form of the append-rows payload. It adds a ShouldAutoTitle flag that callers set after
 * construction; the flag stays false unless assigned.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Events;

public class AppendContentRowsToSequencerRowRequestEventArgs : AppendContentRowsToSequencerRowEventArgs
{
    public bool ShouldAutoTitle { get; set; }

    public AppendContentRowsToSequencerRowRequestEventArgs(ClipsSelectionData<IMediaContent> selection, string sourceEditId, PanelDescriptor destination, int rowIndex) : base(selection, sourceEditId, destination, rowIndex)
    {
    }
}
