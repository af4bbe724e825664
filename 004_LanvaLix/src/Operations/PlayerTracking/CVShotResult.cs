/*
 * Shot outcome as an integer flag: Miss is 0, Made is 1.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public enum CVShotResult
    {
        Miss = 0,
        Made = 1,
    }
}
