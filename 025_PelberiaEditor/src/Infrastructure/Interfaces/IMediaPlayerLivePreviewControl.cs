/*
 * A single call that turns live preview on or off with a boolean.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerLivePreviewControl
    {
        void SetLivePreview(bool active);
    }
}
