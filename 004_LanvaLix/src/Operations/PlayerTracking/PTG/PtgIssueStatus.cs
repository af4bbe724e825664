/*
 * Issue states where Pending is 1 and Fixed follows implicitly as 2.
 */
namespace LanvaLix.Operations.PlayerTracking.PTG
{
    public enum PtgIssueStatus
    {
        Pending = 1,
        Fixed
    }
}
