/*
 * Pairs a player control with its view; the out modifier makes TView covariant, so a view of a
 * derived type can be used where a base view type is expected.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IVideoPlayerControlView<out TView>
    {
        IVideoPlayerControl Player { get; }
        TView View { get; }
    }
}
