namespace Pelberia.Client.Skia.Interfaces;
/// <summary>
/// Implemented by items that react to a click.
/// </summary>
public interface IClickable
{
    /// <summary>
    /// Performs the primary action associated with the object.
    /// </summary>
    /// <param name="location">The position of the mouse pointer when the click occurs.</param>
    void Click(MouseEventData location);
}
