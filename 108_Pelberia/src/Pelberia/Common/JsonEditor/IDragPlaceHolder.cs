namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Indicators which show where a drag is going when dragging an entry to a different position. 
    /// </summary>
    public interface IDragPlaceHolder : IDragRecipient
    {
        /// <summary>
        /// Called when the drag leaves or ends without applying.
        /// </summary>
        void RemoveTemporaryDragRecipient();

        /// <summary>
        /// Moves the dragged entry to where this placeholder stands.
        /// </summary>
        void ApplyDrag(TypeInstanceTracker dragged);
    }
}
