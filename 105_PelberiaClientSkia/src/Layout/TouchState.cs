/*
 * Phases of a touch gesture, from began through moved to ended or cancelled, plus None.
 */
namespace Pelberia.Client.Skia.Layout;

public enum TouchState
{
    None,
    Began,
    Moved,
    Ended,
    Cancelled
}
