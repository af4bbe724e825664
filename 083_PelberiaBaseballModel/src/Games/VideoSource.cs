
/*
 * Names how a game's video was obtained; None is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum VideoSource
    {
        None,
        Upload,
        TV,
        StreamPelberiaCapture,
        StreamUploadRequired
    }
}
