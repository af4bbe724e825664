/*
 * Lists competition definition kinds: single, normal group or virtual group, with Unknown at zero.
 */
namespace LanvaLix.Basketball
{
    public enum CompetitionDefinitionType
    {
        Unknown = 0,

        SingleCompetition = 1,

        NormalGroup = 2,

        VirtualGroup = 3
    }
}
