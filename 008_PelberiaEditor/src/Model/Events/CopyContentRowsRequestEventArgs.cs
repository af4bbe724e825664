/*
 * Request form of the copy-rows payload. It adds no members and passes every constructor argument
 * to the base unchanged.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Events;

public class CopyContentRowsRequestEventArgs : CopyContentRowsEventArgs
{
    public CopyContentRowsRequestEventArgs(ClipsSelectionData<IMediaContent> rows, PanelDescriptor source, PanelDescriptor destination, InsertPosition insertPosition) : base(rows, source, destination, insertPosition)
    {
    }
}
