/*
 * Same members and values as the Basketball BralavanPreference, here with explicit numbers.
 */
namespace LanvaLix.Operations
{
    public enum BralavanPreference
    {
        None = 0,
        Preferred = 1,
        Available = 2,
        NotAllowed = 3
    }
}
