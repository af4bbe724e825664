/*
 * Lists why a throw was not received cleanly, with None at zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum ReceivedMissType
{
    None = 0,
    BadCatch,
    BadThrow,
    OffGlove
}
