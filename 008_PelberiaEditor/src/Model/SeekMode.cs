/*
 * Records that choose a seek to the start or the end, each with a play request.
 */
namespace Pelberia.Editor.Model
{
    public abstract record SeekMode(bool RequestPlay);

    public record SeekToStart(bool RequestPlay) : SeekMode(RequestPlay);

    public record SeekToEnd(bool RequestPlay) : SeekMode(RequestPlay);
}
