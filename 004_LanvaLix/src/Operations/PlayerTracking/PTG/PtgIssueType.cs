/*
 * A single issue kind, Chance, at 1; zero has no named member.
 */
namespace LanvaLix.Operations.PlayerTracking.PTG
{
    public enum PtgIssueType
    { 
        Chance = 1
    }
}
