using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// The shape factory of the text overlay canvas (made by <see cref="ShapeFactory"/>).
/// </summary>
public interface ITextOverlayShapeFactory : IShapeFactory
{
}
