namespace Pelberia.Common.UI
{
    /// <summary>
    /// The reference system for <see cref="PcDebugDraggableMenu"/>'s transforms.
    /// </summary>
    public enum PcDebugMenuCoordinateSystem
    {
        /// <summary>
        /// Selects the space the draggable menu's transforms use.
        /// </summary>
        WorldSpace,
        ScreenSpace
    };
}
