/*
 * Lists game levels from Other at 0 through NBP at 22, numbered implicitly, so a member inserted
 * mid-list would shift every later value.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum GameLevel
    {
        Other = 0,
        MLB,
        AAA,
        AA,
        AAdvanced,
        AFull,
        AShort,
        Rookie,
        AFL,
        Amateur,
        NCAAD1,
        NCAAD2,
        NCAAD3,
        NJCAA,
        HighSchool,
        NPB,
        KBO,
        WBSCPremier12,
        ABL,
        MILB,

        // Named by the data builders and converters of 077.
        ABB,
        College,
        NBP
    }
}
