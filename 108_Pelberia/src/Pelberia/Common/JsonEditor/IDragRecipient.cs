using JetBrains.Annotations;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Used for:
    ///  - DragObjects which are created after a drag was started. Needed to be informed when other DragObjects go over this gameObject.
    ///  - List entries when dragging between lists. Needed to pass validity checks with JsonDefinition.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public interface IDragRecipient
    {
        /// <summary>
        /// Returns null when no placeholder applies to this payload. The vertical factor describes
        /// where over the target the drag currently is.
        /// </summary>
        [CanBeNull]
        IDragPlaceHolder GetDragPlaceHolder(TypeInstanceTracker payload, float dragOverVerticalFactor);
        
        string GetName();
	    
        /// <summary>
        /// The window that contains this recipient.
        /// </summary>
        public JsonWindow Window { get; }
    }
}
