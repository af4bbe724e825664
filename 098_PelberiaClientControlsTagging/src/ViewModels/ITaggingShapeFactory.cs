using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// The shape factory of the tagging canvas; its view models and deserializers take it by this name.
/// </summary>
public interface ITaggingShapeFactory : IShapeFactory
{
}
