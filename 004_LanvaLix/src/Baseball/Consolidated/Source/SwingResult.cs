/*
 * Lists swing outcomes; Bip is an alias with the same value as InPlay, which is 1.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum SwingResult
    {
        Unknown = 0,
        InPlay = 1,
        Foul = 2,
        Miss = 3,
        Take = 4,
        Bip = InPlay,
    }
}
