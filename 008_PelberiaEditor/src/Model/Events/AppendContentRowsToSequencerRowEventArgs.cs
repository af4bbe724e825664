/*
 * Describes appending a media-content selection to one row of a destination panel, together with
 * the source edit id and the row index. All values are set once by the constructor and are
 * read-only afterwards.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using System;

namespace Pelberia.Editor.Model.Events;
public class AppendContentRowsToSequencerRowEventArgs : EventArgs
{
    public ClipsSelectionData<IMediaContent> Selection { get; }
    public string SourceEditId { get; }
    public PanelDescriptor Destination { get; }
    public int RowIndex { get; }

    public AppendContentRowsToSequencerRowEventArgs(ClipsSelectionData<IMediaContent> selection, string sourceEditId, PanelDescriptor destination, int rowIndex)
    {
        Selection = selection;
        SourceEditId = sourceEditId;
        Selection = selection;
        Destination = destination;
        RowIndex = rowIndex;
    }
}
