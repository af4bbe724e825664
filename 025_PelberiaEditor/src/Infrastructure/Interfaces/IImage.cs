/*
 * Image abstraction exposing width, height and an untyped underlying source object.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IImage
{
    int Width { get; }
    int Height { get; }
    object Source { get; }
}
