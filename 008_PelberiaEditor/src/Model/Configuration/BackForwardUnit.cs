/*
 * Two units for a back or forward step: seconds or frames.
 */
namespace Pelberia.Editor.Model.Configuration;

public enum BackForwardUnit
{
    Seconds,

    Frames
}
