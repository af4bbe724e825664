/*
 * Describes copying a media-content selection into the custom edit with the given id; the
 * selection and the id are read-only.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using System;

namespace Pelberia.Editor.Model.Events;

public class CopyContentRowsToCustomEditRequestEventArgs : EventArgs
{
    public string DestinationCustomEditId { get; }
    /// <summary>
    /// Always AfterAll; this payload offers no way to choose another position.
    /// </summary>
    public InsertPosition InsertAt => InsertPosition.AfterAll;
    public ClipsSelectionData<IMediaContent> Selection { get; }

    public CopyContentRowsToCustomEditRequestEventArgs(ClipsSelectionData<IMediaContent> rows, string destinationCustomEditId)
    {
        Selection = rows;
        DestinationCustomEditId = destinationCustomEditId;
    }

    public bool ShouldAutoTitle { get; set; }
}
