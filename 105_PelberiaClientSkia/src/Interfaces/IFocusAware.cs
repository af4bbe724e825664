namespace Pelberia.Client.Skia.Interfaces;

/// <summary>
/// Represents a control that can lose keyboard focus.
/// </summary>
public interface IFocusAware
{
    /// <summary>
    /// Called when the implementing control loses keyboard focus.
    /// </summary>
    void LostFocus();
}
