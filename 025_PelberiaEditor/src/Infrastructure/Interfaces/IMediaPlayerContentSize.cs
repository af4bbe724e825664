/*
 * Read-only width and height of player content, with a parameterless event for actual size
 * changes.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerContentSize
    {
        double Width { get; }
        double Height { get; }
        event Action ActualSizeChanged;
    }
}
