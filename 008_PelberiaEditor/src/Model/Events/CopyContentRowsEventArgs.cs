/*
 * Describes copying a media-content selection from a source panel to a destination panel at an
 * insert position. The constructor sets those four values; ActivateDestinationPanel stays false
 * unless a caller sets it.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using System;

namespace Pelberia.Editor.Model.Events;

public class CopyContentRowsEventArgs : EventArgs
{
    public PanelDescriptor Destination { get; set; }
    public PanelDescriptor Source { get; set; }
    public InsertPosition InsertAt { get; set; }
    public ClipsSelectionData<IMediaContent> Selection { get; set; }
    public bool ActivateDestinationPanel { get; set; }

    public CopyContentRowsEventArgs(ClipsSelectionData<IMediaContent> selection, PanelDescriptor source, PanelDescriptor destination, InsertPosition insertPosition)
    {
        Selection = selection;
        InsertAt = insertPosition;
        Source = source;
        Destination = destination;
    }

}
