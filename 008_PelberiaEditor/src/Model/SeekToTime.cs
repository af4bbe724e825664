/*
 * Seek mode that jumps to a given time, optionally while scrubbing.
 */
namespace Pelberia.Editor.Model;

public record SeekToTime(bool RequestPlay, double SeekTime, bool IsScrubbing = false) : SeekMode(RequestPlay);
