/*
 * Ranks how acceptable a bralavan option is, from Preferred down to NotAllowed.
 */
namespace LanvaLix.Basketball;

public enum BralavanPreference
{
    None,
    Preferred,
    Available,
    NotAllowed
}
