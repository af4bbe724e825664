/*
 * Defines four movement directions, each from a start edge to an opposite edge.
 */
namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Members take the values 0 to 3 in declaration order.
    /// </summary>
    public enum FlyInOptions
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
