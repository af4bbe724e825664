namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;

/// <summary>
/// Text overlay element that can be serialized or rendered.
/// </summary>
public interface ITextOverlayElement
{
    /// <summary>
    /// Accept the visitor for serialization or rendering.
    /// </summary>
    /// <param name="visitor">
    /// The visitor to accept.
    /// </param>
    void Accept(ITextOverlayElementVisitor visitor);
}
